/*
 * Report writer that outputs HTML elements or raw HTML text, each call returning a success flag.
 */
using System;

namespace PimsReporting
{
    public interface IHtmlWriter : IReportWriter
    {
        bool WriteElement(HtmlElement element);
        bool WriteString(String htmlText);
    }
}
