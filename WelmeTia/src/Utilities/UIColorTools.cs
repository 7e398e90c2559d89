/*
 * Supplies a fixed palette of 26 light/dark brush pairs and picks from it by index, wrapping
 * around past the end. The pairs are built once, when the class is first used, by turning 0xRRGGBB
 * integers into WPF colors through GetColor. The same brush objects are then handed to every
 * caller. GetLightColorBrush and GetDarkColorBrush each pick one side of a pair and fall back to a
 * fixed gray for a negative index. GetAutoLightDarkColorBrushPairList returns a copy of the whole
 * table.
 */
using System.Collections.Generic;
using System.Windows.Media;


namespace WelmeTia.Utilities
{
    public static class UIColorTools
    {

        /// <summary>
        /// Order matters here: an index n maps to entry n % 26, so inserting, removing or
        /// reordering entries changes the colors shown for existing indexes. The initializer calls
        /// GetColor while the type is still being initialized. That works because GetColor reads no
        /// static state.
        /// </summary>
        private static readonly List<LightDarkColorBrushPair> AutoLightDarkColorBrushPairList = new List<LightDarkColorBrushPair>
        {
            new LightDarkColorBrushPair()
             {
                // Each brush is created once here and shared by every caller. Changing a brush's
                // Color through one caller changes it everywhere it is used.
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x2F3C7E)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFBEAEB)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x101820)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFEE715)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF96167)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF9E795)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x990011)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFCF6F5)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x8AAAE5)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFFFFFF)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x00246B)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xCADCFC)),
            },

            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x89ABE3)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xEA738D)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xCC313D)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF7C5CC)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x2C5F2D)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x97BC62)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x1E2761)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x408EC6)),
            },

            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xB85042)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xA7BEAE)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xA1BE95)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF98866)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x735DA5)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xD3C5E5)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF98866)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFFF2D7)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xC4DFE6)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x66A5AD)),
            },

            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x20948B)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x6AB187)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x31473A)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xEDF4F2)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF52549)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFA6775)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x375E97)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xFFBB00)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x962E2A)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xCEE6F2)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x330000)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xD09683)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x05031F)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xE4EA8C)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x1995AD)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xA1D6E2)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x002C54)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xC5001A)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x46211A)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0xF1D3B2)),
            },
            new LightDarkColorBrushPair()
            {
                LightColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x2A3132)),
                DarkColorBrush = new System.Windows.Media.SolidColorBrush(UIColorTools.GetColor(0x90AFC5)),
            },
        };

    /// <summary>
    /// The required modifier forces an object initializer to set both brushes, as every table entry
    /// does. Because this is a record, two pairs compare equal when they hold the same two brush
    /// references.
    /// </summary>
    public record LightDarkColorBrushPair
    {
        /// <summary>
        /// This brush is returned by GetLightColorBrush for the matching index.
        /// </summary>
        public required SolidColorBrush LightColorBrush { get; set; }

        /// <summary>
        /// This brush is returned by GetDarkColorBrush for the same index, so a light and a dark
        /// brush asked for with one index always come from the same pair.
        /// </summary>
        public required SolidColorBrush DarkColorBrush { get; set; }
    }

        /// <summary>
        /// The low 24 bits are read as red, green and blue bytes. Any higher bits are masked off,
        /// and FromRgb makes the alpha 255, so every color is opaque.
        /// </summary>
        public static System.Windows.Media.Color GetColor(int rgbValue)
        {
            // Example: 0x123456 gives red 0x12, green 0x34 and blue 0x56; the shift of 0x10 is 16
            // bits.
            byte red = (byte)((rgbValue & 0xFF0000) >> 0x10);
            byte green = (byte)((rgbValue & 0xFF00) >> 8);
            byte blue = (byte)(rgbValue & 0xFF);
            // Masking before the byte cast keeps each channel within 0 to 255 for any input,
            // including negative values.
            return System.Windows.Media.Color.FromRgb(red, green, blue);
        }

        public static List<LightDarkColorBrushPair> GetAutoLightDarkColorBrushPairList()
        {
            // The new list holds the same pair objects. Adding, removing or reordering items in it
            // leaves the table unchanged, but the pairs and brushes are still shared.
            return new List<LightDarkColorBrushPair>(UIColorTools.AutoLightDarkColorBrushPairList);
        }

        /// <summary>
        /// Turns a series index into a light brush that stays the same for that index across calls.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush GetLightColorBrush(int zeroBasedIndex)
        {
            // A negative index goes to the gray branch. The Count check also keeps the modulo
            // below from dividing by zero if the table were empty.
            if (zeroBasedIndex > -1 && AutoLightDarkColorBrushPairList.Count > 0)
            {
                // Example: with 26 entries, index 27 gives 1 (the second pair) and index 26 wraps
                // back to 0.
                var mod = zeroBasedIndex % UIColorTools.AutoLightDarkColorBrushPairList.Count;
                return UIColorTools.AutoLightDarkColorBrushPairList[mod].LightColorBrush;
            }
            else
            {
                // Brushes.DarkGray is a frozen brush shared across WPF. It is not part of the
                // palette, so it cannot be mistaken for a real entry.
                return System.Windows.Media.Brushes.DarkGray;
            }
        }

        /// <summary>
        /// Picks the dark side of the pair, using the same index mapping as GetLightColorBrush.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush GetDarkColorBrush(int zeroBasedIndex)
        {
            if (zeroBasedIndex > -1 && AutoLightDarkColorBrushPairList.Count > 0)
            {
                // Example: index 52 gives 52 % 26 = 0, the first pair's dark brush.
                var mod = zeroBasedIndex % UIColorTools.AutoLightDarkColorBrushPairList.Count;
                return UIColorTools.AutoLightDarkColorBrushPairList[mod].DarkColorBrush;
            }
            else
            {
                // The fallback here is LightGray rather than DarkGray, so the two methods return
                // different grays for the same negative index.
                return System.Windows.Media.Brushes.LightGray;
            }
        }
    }

}
