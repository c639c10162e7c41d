/*
 * Models an HTML element as a tree node that holds a tag name, a raw attribute string, text and a
 * closing-tag flag. Children are created only through AddChild, which builds the new element,
 * appends it to this element's list and returns it so callers can fill it in or nest further.
 */
using System;
using System.Collections;
using System.Linq;

namespace PimsReporting
{
    public class HtmlElement
    {
        private string tagName = null;
        /// <summary>
        /// Holds only HtmlElement instances, because AddChild is the only code that adds to it, and
        /// GetChild casts on that basis.
        /// </summary>
        ArrayList childElements;
        private string attributeString = null;
        private string text = null;
        private bool hasClosingTag = true;

        public HtmlElement(string tagName)
        {
            // 100 is only the starting capacity, and the list grows past it as children are added.
            childElements = new ArrayList(100);
            this.tagName = tagName;
        }

        public HtmlElement(string tagName, int chileArrayCapacity)
        {
            childElements = new ArrayList(chileArrayCapacity);
            this.tagName = tagName;
        }

        public string TagName
        {
            get
            {
                return tagName;
            }
        }

        public HtmlElement GetChild(int index)
        {
            // An index at or past the count yields null: with 3 children, index 3 returns null. A
            // negative index still reaches the indexer and throws.
            if (childElements.Count <= index)
            {
                return null;
            }
            return (HtmlElement)childElements[index];
        }

        public int GetChildCount()
        {
            return childElements.Count;
        }

        public HtmlElement AddChild(string childTagName, int innerChileArrayCap)
        {
            HtmlElement nuChildEement = new HtmlElement(childTagName, innerChileArrayCap);
            childElements.Add(nuChildEement);
            return nuChildEement;
        }

        public HtmlElement AddChild(string childTagName)
        {
            // Uses the same default starting capacity of 100 as the one-argument constructor.
            return AddChild(childTagName, 100);
        }

        public string AttributeString
        {
            get
            {
                return attributeString;
            }
            set
            {
                attributeString = value;
            }
        }

        public bool HasClosingTag
        {
            get
            {
                return hasClosingTag;
            }
            set
            {
                hasClosingTag = value;
            }
        }

        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }
    }
}
