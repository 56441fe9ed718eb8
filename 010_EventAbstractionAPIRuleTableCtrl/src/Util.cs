namespace EventAbstractionAPI.RuleTableCtrl
{
    public static class Util
    {
        /// <returns>the size of the text formatted with that given font</returns>
        public static int GetPixelLengthFromString(string text, System.Drawing.Font thisFont)
        {
            // Only the width is kept; TextRenderer measures with GDI, so results may differ from
            // Graphics.MeasureString for the same font.
            return System.Windows.Forms.TextRenderer.MeasureText(text, thisFont).Width;
        }
    }
}
