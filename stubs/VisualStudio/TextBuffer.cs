// Stand-in for Visual Studio (devenv.exe): a text buffer over a file's text, as IVsTextLines with
// the members the project calls, whose changes reach the sinks advised through its connection point.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Moq;

namespace VisualStudio
{
    /// <summary>
    /// Keeps the file as one string, split on '\n' to answer the mocked IVsTextLines calls, and
    /// maps line and index pairs to offsets; ReplaceLines sets Text, so each edit reaches every
    /// advised sink.
    /// </summary>
    public class TextBuffer
    {
        private delegate int LineCount(out int lines);
        private delegate int LineLength(int line, out int length);
        private delegate int LineText(int startLine, int startIndex, int endLine, int endIndex, out string text);
        private delegate int LastLineIndex(out int line, out int index);
        private delegate void FindPoint(ref Guid riid, out IConnectionPoint point);
        private delegate void Advise(object sink, out uint cookie);

        private readonly Dictionary<uint, IVsTextLinesEvents> _sinks = new Dictionary<uint, IVsTextLinesEvents>();
        private uint _lastCookie;
        private string _text;

        public TextBuffer(string text)
        {
            _text = text;
            Mock<IVsTextLines> lines = new Mock<IVsTextLines>();
            lines.Setup(b => b.GetLineCount(out It.Ref<int>.IsAny))
                .Returns(new LineCount((out int count) => { count = Lines.Length; return 0; }));
            lines.Setup(b => b.GetLengthOfLine(It.IsAny<int>(), out It.Ref<int>.IsAny))
                .Returns(new LineLength((int line, out int length) => { length = Lines[line].Length; return 0; }));
            lines.Setup(b => b.GetLastLineIndex(out It.Ref<int>.IsAny, out It.Ref<int>.IsAny))
                .Returns(new LastLineIndex((out int line, out int index) => { string[] lines = Lines; line = lines.Length - 1; index = lines[line].Length; return 0; }));
            lines.Setup(b => b.GetLineText(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>(), out It.Ref<string>.IsAny))
                .Returns(new LineText((int startLine, int startIndex, int endLine, int endIndex, out string result) =>
                {
                    int start = Offset(startLine, startIndex);
                    result = _text.Substring(start, Offset(endLine, endIndex) - start);
                    return 0;
                }));
            lines.Setup(b => b.ReplaceLines(It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>(), It.IsAny<int>(), It.IsAny<IntPtr>(), It.IsAny<int>(), It.IsAny<TextSpan[]>()))
                .Returns((int startLine, int startIndex, int endLine, int endIndex, IntPtr newText, int length, TextSpan[] changed) =>
                {
                    int start = Offset(startLine, startIndex);
                    // The changed-span array is left unfilled, though Visual Studio's ReplaceLines
                    // returns the changed range there.
                    Text = _text.Substring(0, start) + Marshal.PtrToStringAuto(newText, length) + _text.Substring(Offset(endLine, endIndex));
                    return 0;
                });

            Mock<IConnectionPoint> point = new Mock<IConnectionPoint>();
            point.Setup(p => p.Advise(It.IsAny<object>(), out It.Ref<uint>.IsAny))
                .Callback(new Advise((object sink, out uint cookie) => { cookie = ++_lastCookie; _sinks[cookie] = (IVsTextLinesEvents)sink; }));
            point.Setup(p => p.Unadvise(It.IsAny<uint>())).Callback((uint cookie) => _sinks.Remove(cookie));
            lines.As<IConnectionPointContainer>().Setup(c => c.FindConnectionPoint(ref It.Ref<Guid>.IsAny, out It.Ref<IConnectionPoint>.IsAny))
                .Callback(new FindPoint((ref Guid riid, out IConnectionPoint found) => { found = point.Object; }));
            VsTextLines = lines.Object;
        }

        public IVsTextLines VsTextLines { get; private set; }

        /// <summary>The whole text; setting it tells every advised sink.</summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                foreach (IVsTextLinesEvents sink in new List<IVsTextLinesEvents>(_sinks.Values))
                    sink.OnChangeLineText(new TextLineChange[1], 1);
            }
        }

        private string[] Lines
        {
            get { return _text.Split('\n'); }
        }

        private int Offset(int line, int index)
        {
            return Offset(_text, line, index);
        }

        /// <summary>The offset in text of a 0-based line and index; lines past the last count as its end.</summary>
        internal static int Offset(string text, int line, int index)
        {
            string[] lines = text.Split('\n');
            int offset = 0;
            for (int i = 0; i < line && i < lines.Length; i++)
                offset += lines[i].Length + 1;
            return offset + index;
        }
    }
}
