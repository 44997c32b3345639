/*
 * The colours that the licence dialogs share with the main window: the navy of the headers, the
 * gold of the accents and primary buttons, and the muted grey of secondary text.
 */
using System.Drawing;

namespace Licensing
{
    internal static class ThemeDrawing
    {
        internal static readonly Color NavyColor = Color.FromArgb(11, 24, 38);
        internal static readonly Color GoldColor = Color.FromArgb(198, 146, 55);
        internal static readonly Color MutedColor = Color.FromArgb(112, 128, 139);
    }
}
