/*
 * One contents entry: its page, target file, anchor, text, indent level and whether it is shown as
 * a sub-contents.
 */
using System;

namespace PimsReporting
{
    public interface ITocItem : ITocVisitable
    {
        int PageNumber { get; set; }
        String TargetFile { get; set; }
        String AnchorName { get; set; }
        String TextName { get; set; }
        int Indent { get; set; }
        bool AsSubToc { get; set; }
    }
}
