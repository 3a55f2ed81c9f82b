/*
 * Empty embedded COM interface for the web browser, matched by its GUID.
 */
namespace SHDocVw
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B"), TypeIdentifier]
    public interface IWebBrowser
    {
    }
}
