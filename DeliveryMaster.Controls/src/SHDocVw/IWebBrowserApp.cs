/*
 * Base interface for IWebBrowser2, extending IWebBrowser, whose default member is Name at DispId
 * 0; IWebBrowser2 redeclares the same property.
 */
namespace SHDocVw
{
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("0002DF05-0000-0000-C000-000000000046"), TypeIdentifier, ComImport, DefaultMember("Name")]
    public interface IWebBrowserApp : IWebBrowser
    {
        [DispId(0)]
        string Name { [DispId(0), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
