/*
 * Holds a font, two colors and two boolean flags in public fields, carried as event data through
 * EventArgs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows;
using System.Windows.Forms;

namespace DuplicateRemover
{
    class ContactRenderParamsEventArgs : EventArgs
    {
        public Font fnt;
        public Color clrFore;
        public Color clrForePhoneNote;
        public bool bShowPropNames;
        public bool bShowSimilarReason;
    }
}
