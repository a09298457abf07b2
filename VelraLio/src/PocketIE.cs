/*
 * COM interop declarations for a browser control and its document model. IBrowser3's Document
 * getter yields an IDispatch object typed only as object. Reaching its links, anchors, images or
 * elements goes through the IPIE interfaces, which relies on the COM object answering
 * QueryInterface for their GUIDs. Collections then hand out items as IDispatch objects that must
 * be cast to the element or anchor interface in turn.
 */
using System;
using System.Runtime.InteropServices;

namespace VelraLio
{
    #region Browser Interface IBrowser3

    [Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B")]
    [ComImport]
    public interface IBrowser3
    {
        /// <summary>
        /// With no InterfaceType attribute this interface defaults to dual and is called through
        /// its vtable, so the getter's slot position, not a DispId, locates it; adding members
        /// ahead of it would shift that slot.
        /// </summary>
        object Document
        {
            [return: MarshalAs(UnmanagedType.IDispatch)]
            get;
        }
    }
    #endregion

    #region IPIE Interface
    /// <summary>
    /// Members of dispatch-only interfaces are invoked late-bound by DispId, so these numbers must
    /// match the COM server, while declaration order does not matter.
    /// </summary>
    [Guid("CDD75622-07D9-11D3-9309-00C04FAE2201")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IPIEHTMLElement
    {
        [DispId(1610809349)]
        string innerText
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [return: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }

    #endregion

    #region Document Interface
    /// <summary>
    /// IDispatch-based like the document it extends, so each member is called by its DispId.
    /// </summary>
    [Guid("CDD75622-07D9-11D3-9309-00C04FAE21F1"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IPIEHTMLDocument2 : IPIEHTMLDocument
    {
        IPIEHTMLElementCollection Images
        {
            [DispId(4196)]
            get;
        }
        IPIEHTMLElementCollection All
        {
            [DispId(4197)]
            get;
        }
    }
    #endregion

    #region Document Interface
    [Guid("CDD75622-07D9-11D3-9309-00C04FAE2101")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IPIEHTMLDocument
    {
        [DispId(4096)]
        IPIEHTMLElementCollection Links { get; }

        string lastModified
        {
            [DispId(4100)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Typed as object, so the value travels as a VARIANT in both directions.
        /// </summary>
        object fgColor
        {
            [DispId(4106)]
            set;
            [DispId(4106)]
            get;
        }

        IPIEHTMLElementCollection Anchors { [DispId(4098)] get; }
        string URL
        {
            [DispId(4104)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
    #endregion

    #region Anchor Interface
    [Guid("CDD75622-07D9-11D3-9309-00C04FAE210A")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IPIEHTMLAnchorElement : IPIEHTMLElement
    {
        [DispId(1610874880)]
        string href
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [return: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
    #endregion

    #region ElementCollection Interface
    [Guid("CDD75622-07D9-11D3-9309-00C04FAE2105")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport]
    public interface IPIEHTMLElementCollection
    {
        [DispId(1610809344)]
        int Length
        { get; }

        /// <summary>
        /// DispId 0 is the IDispatch default member. Both arguments are sent as VARIANTs, and the
        /// result comes back as an IDispatch object that must be cast to an element interface
        /// before use.
        /// </summary>
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        object item([In] object idOrName, [In] object index);
    }
    #endregion
}
