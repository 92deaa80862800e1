/*
 * Static helpers for MSHTML pages: they set the body's font size from a numeric level, mark or
 * unmark an element with a dotted border, and find the nearest DIV at or above an element.
 */
using mshtml;

namespace workingTitle
{
    public class DhtmlUtils
    {
        public static int font_size;
        public static void setFontSize(int size, IHTMLDocument2 doc2)
        {
            // Level 1 is the largest size and 5 the smallest; any other value leaves the current
            // size unchanged.
            switch (size)
            {
                case 1:
                    doc2.body.style.fontSize = "x-large";
                    break;
                case 2:
                    doc2.body.style.fontSize = "large";
                    break;
                case 3:
                    doc2.body.style.fontSize = "medium";
                    break;
                case 4:
                    doc2.body.style.fontSize = "small";
                    break;
                case 5:
                    doc2.body.style.fontSize = "x-small";
                    break;
                default:
                    break;
            }
        }

        public static void Highlight(IHTMLElement e)
        {
            if (e != null)
            {
                e.style.border = "0.02cm dotted black";
            }
        }
        public static void Dim(IHTMLElement e)
        {
            // The border is kept at the same width and only turned white, so the element's size
            // does not change between Highlight and Dim.
            if (e != null)
            {
                e.style.border = "0.02cm dotted white";
            }
        }
        public static IHTMLElement FindOwner(IHTMLElement e)
        {
            IHTMLElement p = e.parentElement;
            // The element itself is tested first, so a DIV passed in is returned as is; reaching
            // BODY with no DIV returns null.
            while (e.tagName != "BODY")
            {
                if (e.tagName == "DIV")
                {
                    return e;
                }
                else
                {
                    e = p;
                    p = e.parentElement;
                }
            }
            return null;
        }
    }
}
