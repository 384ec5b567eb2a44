/*
 * Keeps a keyboard state and turns it into an eleven-byte frame: the 57 AB header, the command
 * byte, a modifier bitmask, a reserved byte, then six key slots. KeyDown and KeyUp translate WPF
 * Key values through the UsbHIdVkCode table. Modifier codes 0xE0–0xE7 toggle bits in SysKey, while
 * any other mapped key is written only to slot 0, so one non-modifier key is reported at a time.
 * ToCommand sends the current state. Reset builds a frame with modifiers and keys cleared and does
 * not change the object.
 */
using System.Linq;
using System.Windows.Input;
using LorvaVel;

namespace ETouch.Player
{
    /// <summary>
    /// 键盘指令
    /// </summary>
    public record KeyCommandPack : CommandPack
    {
        /// <summary>
        /// 硬件按键
        /// </summary>
        public byte SysKey { get; set; }

        /// <summary>
        /// 结尾，保留状态
        /// </summary>
        public byte OtherKey { get; set; }

        /// <summary>
        /// 按键码
        /// </summary>
        public byte[] Keys { get; set; }

        public KeyCommandPack()
            : base()
        {
            // Six key slots give a frame of 5 + 6 = 11 bytes. KeyDown and KeyUp write only slot 0.
            Keys = new byte[6];
        }

        public override byte[] ToCommand()
        {
            // Keys is appended as it is, so assigning an array of another length changes the frame
            // length.
            var bytes = new[] { First, Second, Command, SysKey, OtherKey }
                            .Concat(Keys)
                            .ToArray();
            return bytes;
        }

        /// <summary>
        /// 响应键盘抬起
        /// </summary>
        /// <param name="key"></param>
        public void KeyUp(Key key)
        {
            // Slot 0 is cleared on every release, even when the released key is a modifier or a
            // key other than the one stored there.
            Keys[0] = 0;
            if (UsbHIdVkCode.VkKeys.TryGetValue(key, out var code) && code >= 0xE0 && code <= 0xE7)
            {
                // For example, LeftShift maps to 0xE1, so bit 1 (mask 0x02) is cleared and any
                // other held modifier bits stay set.
                SysKey &= (byte)~(1 << (code - 0xE0));
            }
        }

        /// <summary>
        /// 响应键盘按下
        /// </summary>
        /// <param name="key"></param>
        public void KeyDown(Key key)
        {
            if (UsbHIdVkCode.VkKeys.ContainsKey(key))
            {
                // Modifiers such as LeftCtrl (0xE0–0xE7 codes) are set as bits in SysKey, not in
                // slot 0.
                var code = UsbHIdVkCode.VkKeys[key];
                if (code >= 0xE0 && code <= 0xE7)
                {
                    // For example, LeftCtrl 0xE0 sets bit 0 (0x01) and RightAlt 0xE6 sets bit 6
                    // (0x40). Slot 0 is left alone, so a held letter is still reported together
                    // with the modifier.
                    SysKey |= (byte)(1 << (code - 0xE0));
                }
                else
                {
                    // A new key overwrites slot 0, and the key held before it is no longer
                    // reported.
                    Keys[0] = code;
                }
            }
            else
            {
                // A key missing from the table clears slot 0, releasing any key held there.
                Keys[0] = 0;
            }
        }

        /// <summary>
        /// 重置键盘状态
        /// </summary>
        public byte[] Reset()
        {
            // Returns a new frame with the modifier byte and all six key slots set to zero,
            // keeping the header, command and OtherKey. SysKey and Keys on this object stay
            // unchanged, so the next ToCommand still sends the held state.
            byte[] bytes =
            [
                First,
                Second,
                Command,
                0x00,
                OtherKey,
                0x00,
                0x00, 0x00, 0x00, 0x00, 0x00
            ];
            return bytes;
        }
    }

    /// <summary>
    /// Maps WPF Key values to one-byte USB HID keyboard usage codes. KeyDown and KeyUp treat codes
    /// 0xE0–0xE7 as SysKey bits. The number row and the keypad digits share codes 0x1E–0x27 here.
    /// </summary>
    public static class UsbHIdVkCode
    {
        /// <summary>
        /// Key.System maps to 0xE2 like LeftAlt. Adding a duplicate key here throws on type
        /// initialisation.
        /// </summary>
        public static System.Collections.Generic.Dictionary<Key, byte> VkKeys { get; set; } = new()
        {
            //a-z
            { Key.A, 0x04 },
            { Key.B, 0x05 },
            { Key.C, 0x06 },
            { Key.D, 0x07 },
            { Key.E, 0x08 },
            { Key.F, 0x09 },
            { Key.G, 0x0a },
            { Key.H, 0x0b },
            { Key.I, 0x0c },
            { Key.J, 0x0d },
            { Key.K, 0x0e },
            { Key.L, 0x0f },
            { Key.M, 0x10 },
            { Key.N, 0x11 },
            { Key.O, 0x12 },
            { Key.P, 0x13 },
            { Key.Q, 0x14 },
            { Key.R, 0x15 },
            { Key.S, 0x16 },
            { Key.T, 0x17 },
            { Key.U, 0x18 },
            { Key.V, 0x19 },
            { Key.W, 0x1a },
            { Key.X, 0x1b },
            { Key.Y, 0x1c },
            { Key.Z, 0x1d },

            //小键盘 1-9 0
            {Key.NumPad1, 0x1E },
            {Key.NumPad2, 0x1F },
            {Key.NumPad3, 0x20 },
            {Key.NumPad4, 0x21 },
            {Key.NumPad5, 0x22 },
            {Key.NumPad6, 0x23 },
            {Key.NumPad7, 0x24 },
            {Key.NumPad8, 0x25 },
            {Key.NumPad9, 0x26 },
            {Key.NumPad0, 0x27 },

            //1-!2-@3-#4-$5-%6-^7-&8-*9-(0-)
            {Key.D1, 0x1E },
            {Key.D2, 0x1F },
            {Key.D3, 0x20 },
            {Key.D4, 0x21 },
            {Key.D5, 0x22 },
            {Key.D6, 0x23 },
            {Key.D7, 0x24 },
            {Key.D8, 0x25 },
            {Key.D9, 0x26 },
            {Key.D0, 0x27 },

            {Key.Return,0x28 },
            {Key.Escape, 0x29 },
            {Key.Back, 0x2a },      //退格
            {Key.Tab, 0x2b },
            {Key.Space, 0x2c},      //空格
            {Key.OemMinus, 0x2d},   //-_
            {Key.OemPlus , 0x2e },  //=+
            {Key.OemOpenBrackets, 0x2f },   //[{
            {Key.OemCloseBrackets, 0x30 }, //]}
            {Key.OemPipe, 0x31 },   //\|
            {Key.OemSemicolon, 0x33 },  //;:
            {Key.OemQuotes, 0x34 },     //'"
            {Key.OemTilde, 0x35 },      //`~
            {Key.OemComma, 0x36 },  //,<
            {Key.OemPeriod,0x37 },  //.>
            {Key.OemQuestion, 0x38 }, //?/
            {Key.CapsLock, 0x39  },
            {Key.F1, 0x3a },
            {Key.F2, 0x3b },
            {Key.F3, 0x3c },
            {Key.F4, 0x3d },
            {Key.F5, 0x3e },
            {Key.F6, 0x3f },
            {Key.F7, 0x40 },
            {Key.F8, 0x41 },
            {Key.F9, 0x42 },
            {Key.F10, 0x43 },
            {Key.F11, 0x44 },
            {Key.F12, 0x45 },
            {Key.PrintScreen, 0x46 },   //PrintScreen
            {Key.Scroll, 0x47 },   //ScrollLock
            {Key.Insert, 0x49 },    //Insert
            {Key.Home, 0x4a },
            {Key.PageUp, 0x4b},
            {Key.Delete, 0x4c},
            {Key.End, 0x4d},
            {Key.PageDown, 0x4e},
            {Key.Right, 0x4f},
            {Key.Left, 0x50},
            {Key.Down, 0x51},
            {Key.Up, 0x52},
            {Key.NumLock, 0x53},
            {Key.Divide, 0x54},
            {Key.Multiply, 0x55},
            {Key.Subtract, 0x56},
            {Key.Add, 0x57},
            {Key.LeftCtrl, 0xE0 },
            {Key.System, 0xE2 },
            {Key.LeftShift,0xe1  },
            {Key.LeftAlt, 0xe2 },
            {Key.LWin, 0xe3  },
            {Key.RightCtrl, 0xe4 },
            {Key.RightShift, 0xe5 },
            {Key.RightAlt,0xe6 },
            {Key.RWin,0xE7 }
        };
    }
}
