/*
 * Holds one table-of-contents entry (page number, target file, anchor, display text, indent level
 * and a sub-TOC flag) as settable properties. The AnchorName setter rewrites its value so that
 * spaces become underscores. Accept hands the entry, typed as ITocItem, to a visitor's Visit
 * method.
 */
namespace PimsReporting
{
    using System;
    using System.Xml.Serialization;

    [Serializable]
    public class TocItem : ITocItem, ITocVisitable
    {
        protected int pageNumber; //page index of the toc item
        protected string targetFile; //destination file name
        protected string anchorName; //target bookmark name
        protected string textName; //name of displayed text
        protected int indent; //indent level tostart at 0
        protected bool asSubToc;

        /// <summary>
        /// Only the space character is a separator, so tabs and other whitespace stay in the
        /// anchor.
        /// </summary>
        protected char[] chaSep = new char[] { ' ' }; //used to separate words in string
        
        public TocItem()
        {
        }

        /// <summary>
        /// Assigns anchorName straight to the field, so spaces given here are not replaced the way
        /// the AnchorName setter replaces them; asSubToc stays false.
        /// </summary>
        public TocItem(int pageNumber, String targetFile, String anchorName, string textName, int indent )
        {
            this.pageNumber = pageNumber;
            this.targetFile = targetFile;
            this.anchorName = anchorName;
            this.textName = textName;
            this.indent = indent;
        }

        public int PageNumber
        {
            get
            {
                return pageNumber;
            }
            set
            {
                pageNumber = value;
            }
        }

        public string TargetFile
        {
            get
            {
                return targetFile;
            }
            set
            {
                targetFile = value;
            }
        }

        public string AnchorName
        {
            get
            {
                return anchorName;
            }
            set
            {
                anchorName = value;
                //replace all spaces with underscore
                string[] s = anchorName.Split(chaSep);
                // A value with no spaces splits into one piece and is kept as assigned. Each space
                // becomes exactly one underscore: "Sales Report 2" gives "Sales_Report_2", and "a
                // b" gives an empty middle piece and so "a__b".
                if (s.Length > 1)
                {
                    for (int x = 0; x < s.Length; x++)
                    {
                        if (x == 0)
                            anchorName = s[0];
                        else
                            anchorName = anchorName + "_" + s[x];
                    }
                }
            }
        }

        public string TextName
        {
            get
            {
                return textName;
            }
            set
            {
                textName = value;
            }
        }

        public int Indent
        {
            get
            {
                return indent;
            }
            set
            {
                indent = value;
            }
        }

        public bool AsSubToc
        {
            get
            {
                return asSubToc;
            }
            set
            {
                asSubToc = value;
            }
        }
        public void Accept(ITocVisitor visitor)
        {
            // The cast makes the compiler pick the Visit overload that takes ITocItem.
            visitor.Visit((ITocItem)this);
        }
    }
}
