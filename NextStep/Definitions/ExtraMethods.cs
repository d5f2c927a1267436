using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace NextStep.Definitions {
    /// <summary>Helpers for C idioms (jagged arrays, fmod) and a few application-level calls.</summary>
    public partial class ExtraMethods {
        public static float[][] Create2DJaggedFloat(int a, int b) { return (float[][])Create2DJaggedArrayOfType(typeof(float), a, b); }
        public static int[][] Create2DJaggedInt(int a, int b) { return (int[][])Create2DJaggedArrayOfType(typeof(int), a, b); }
        public static char[][] Create2DJaggedChar(int a, int b) { return (char[][])Create2DJaggedArrayOfType(typeof(char), a, b); }

        public static float[][][] Create3DJaggedFloat(int a, int b, int c) {
            float[][][] array = new float[a][][];
            for (int i = 0; i < a; i++) array[i] = Create2DJaggedFloat(b, c);
            return array;
        }

        /// <summary>A t[a][b] with every row allocated; class elements are left null.</summary>
        public static object Create2DJaggedArrayOfType(Type t, int a, int b) {
            Array array = Array.CreateInstance(t.MakeArrayType(), a);
            for (int i = 0; i < a; i++) array.SetValue(Array.CreateInstance(t, b), i);
            return array;
        }

        /// <summary>C fmod: the remainder has the sign of a.</summary>
        public static double fmod(double a, double b) { return a % b; }

        /// <summary>The program's folder (for tests, the test run's), which holds Contents/Resources.</summary>
        public static string GetAppFolder() { return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar); }

        /// <summary>
        /// A message box in place of the Cocoa alert panel. Returns 1 (NSAlertDefaultReturn) for
        /// the first button, 0 (NSAlertAlternateReturn) for the second and -1 (NSAlertOtherReturn)
        /// for the third; the box shows OK, OK/Cancel or Yes/No/Cancel by how many buttons are named.
        /// </summary>
        public static int NSRunAlertPanel(NSString title, NSString msg, NSString b1, NSString b2, NSString b3) {
            MessageBoxButtons buttons = b3 != null ? MessageBoxButtons.YesNoCancel : b2 != null ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
            DialogResult r = MessageBox.Show((string)msg ?? "", (string)title ?? "", buttons);
            if (r == DialogResult.OK || r == DialogResult.Yes) return 1;
            return r == DialogResult.Cancel && b3 != null ? -1 : 0;
        }
    }
}
