using System.Collections.Generic;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// Carbon's KeyMap: 128 key bits in four big-endian 32-bit words, indexed by Mac key code
    /// (the space bar, code 49, is bit 9 of word 1). The key states come from a message filter
    /// that watches key-down and key-up messages of the application's thread.
    /// </summary>
    public class KeyMap : IMessageFilter {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_SYSKEYDOWN = 0x104, WM_SYSKEYUP = 0x105;
        private static readonly Dictionary<Keys, int> macKeyCodes = new Dictionary<Keys, int> { { Keys.Space, 49 } };
        private static readonly HashSet<int> pressed = new HashSet<int>();
        private static KeyMap tracker;
        private readonly uint[] words = new uint[4];

        public uint this[int i] { get { return words[i]; } }

        /// <summary>Installs the key-state filter once; called before the message loop runs.</summary>
        internal static void StartTracking() {
            if (tracker != null) return;
            tracker = new KeyMap();
            Application.AddMessageFilter(tracker);
        }

        internal static KeyMap Current() {
            KeyMap map = new KeyMap();
            lock (pressed)
                foreach (int code in pressed) map.words[code >> 5] |= 1u << ((3 - ((code >> 3) & 3)) * 8 + (code & 7));
            return map;
        }

        public bool PreFilterMessage(ref Message m) {
            int code;
            if (m.Msg < WM_KEYDOWN || m.Msg > WM_SYSKEYUP || !macKeyCodes.TryGetValue((Keys)(int)(long)m.WParam & Keys.KeyCode, out code)) return false;
            lock (pressed) {
                if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN) pressed.Add(code);
                else if (m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP) pressed.Remove(code);
            }
            return false;
        }
    }
}
