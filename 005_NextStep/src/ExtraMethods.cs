using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public partial class ExtraMethods {
    public static float[][] Create2DJaggedFloat(int a, int b) => throw null;
    public static int[][] Create2DJaggedInt(int a, int b) => throw null;
    public static char[][] Create2DJaggedChar(int a, int b) => throw null;
    public static float[][][] Create3DJaggedFloat(int a, int b, int c) => throw null;
    public static object Create2DJaggedArrayOfType(Type t, int a, int b) => throw null;
    public static double fmod(double a, double b) => throw null;
    public static string GetAppFolder() => throw null;
    public static int NSRunAlertPanel(NSString title, NSString msg, NSString b1, NSString b2, NSString b3) => throw null;
  }
}
