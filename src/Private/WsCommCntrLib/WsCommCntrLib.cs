/*
 * Declarations of the Communication Center server's type library as the product uses them: the
 * controller that hands out one manager per process, the manager with its channels and contents,
 * and the manager's events. The server is a separate program. Only the events interface id is
 * known here (the event provider names it); the other interface and class ids, the dispatch ids
 * and the enum values stand in for those of the server's type library.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Autodesk.Private.WsCommCntrLib
{
    [ComImport, Guid("BACBD55E-F453-4D9E-8217-7D51605B39FB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _ICommCntrManagerEvents
    {
        [DispId(1)]
        void NewDataState(int typeOfNewData);
        [DispId(2)]
        void OnState();
        [DispId(3)]
        void OnDemandState();
    }

    /// <summary>The bits of typeOfNewData are CommunicationCenter.WSNewDataType values.</summary>
    public delegate void _ICommCntrManagerEvents_NewDataStateEventHandler(int typeOfNewData);
    public delegate void _ICommCntrManagerEvents_OnStateEventHandler();
    public delegate void _ICommCntrManagerEvents_OnDemandStateEventHandler();

    [ComEventInterface(typeof(_ICommCntrManagerEvents), typeof(_ICommCntrManagerEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _ICommCntrManagerEvents_Event
    {
        event _ICommCntrManagerEvents_NewDataStateEventHandler NewDataState;
        event _ICommCntrManagerEvents_OnDemandStateEventHandler OnDemandState;
        event _ICommCntrManagerEvents_OnStateEventHandler OnState;
    }

    /// <summary>
    /// The per-process manager. Times are seconds since 1970-01-01 UTC; GetChannelsAndContents
    /// returns an ICommCntrChannelCollection; SignupChannels takes channel ids and VARIANT_BOOL
    /// sign-up flags (-1 true, 0 false); MsiCanInstall returns 1 when content of that type can
    /// be installed.
    /// </summary>
    [ComImport, Guid("8FA6CBF6-C1B6-4BB8-B88D-7826067D6DE9")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrManager
    {
        int WizardCompletedStep { get; set; }
        string CountryCode { get; set; }
        int PollingFrequency { set; }
        double LastUpdateTime { get; }
        object ProductProfileInterface { [return: MarshalAs(UnmanagedType.IDispatch)] get; }
        void StartDataPollingThread(int seconds);
        void PollDataNow();
        void StopDataPollingThread();
        object GetChannelsAndContents([MarshalAs(UnmanagedType.VariantBool)] bool withContents, [MarshalAs(UnmanagedType.VariantBool)] bool onlySignedUp);
        void SignupChannels([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] object[] channelIds,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_BOOL)] short[] signUp);
        int MsiCanInstall(int contentType, object reserved);
    }

    [ComImport, Guid("8FA6CBF6-C1B6-4BB8-B88D-7826067D6DE9")]
    public interface CommCntrManager : ICommCntrManager, _ICommCntrManagerEvents_Event
    {
    }

    [ComImport, Guid("BC11367F-4D9E-49F1-9A05-47D6AB9C7833")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrController
    {
        CommCntrManager GetCommCntrManager(int processId);
        void DestroyCommCntrManager(int processId);
    }

    [ComImport, Guid("BC11367F-4D9E-49F1-9A05-47D6AB9C7833")]
    [CoClass(typeof(CommCntrControllerClass))]
    public interface CommCntrController : ICommCntrController
    {
    }

    [ComImport, Guid("D4E36A5D-D0D9-4588-B9D5-5C6D7E5FA1F2")]
    [ClassInterface(ClassInterfaceType.None)]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class CommCntrControllerClass : ICommCntrController, CommCntrController
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern CommCntrManager GetCommCntrManager(int processId);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void DestroyCommCntrManager(int processId);
    }

    [ComImport, Guid("2735B6A6-E4B2-409E-84CD-3265E2C3D149")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrChannelCollection
    {
        uint Count { get; }
        object this[uint index] { [DispId(0)] get; }
    }

    [ComImport, Guid("D109AB23-F08E-4B95-A5CF-17D24CB083A8")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrChannel
    {
        string ChannelID { get; }
        string DisplayString { get; }
        string Description { get; }
        string LandingPageURL { get; }
        int ChannelType { get; }
        /// <summary>An ICommCntrContentCollection, or null.</summary>
        object ContentCollection { get; }
        bool UserSignedUp { [return: MarshalAs(UnmanagedType.VariantBool)] get; }
    }

    [ComImport, Guid("92C7B3A0-1C02-4B0A-99CA-79A4322B11CB")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrContentCollection
    {
        uint Count { get; }
        object this[uint index] { [DispId(0)] get; }
    }

    /// <summary>
    /// One content of a channel. LaunchDate is in seconds since 1970-01-01 UTC, zero or less for
    /// none; StatusCode is a WSLUCheckStatus for patches and 0 for a new extension.
    /// </summary>
    [ComImport, Guid("E8CE92D3-6536-4CF4-93A3-9CCCF7121216")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommCntrContent
    {
        WSContentType ContentType { get; }
        string Name { get; }
        string Description { get; }
        string TargetURL { get; }
        double LaunchDate { get; }
        int StatusCode { get; }
    }

    /// <summary>How far the user has come through the server's setup wizard.</summary>
    public enum WSWizardState
    {
        WS_Wizard_Completed_Step1 = 1,
        WS_Wizard_Completed_Step2 = 2,
        WS_Wizard_Completed_Step3 = 3,
    }

    public enum WSContentType
    {
        WS_Content_Message = 0,
        WS_Content_Patch = 1,
        WS_Content_Extension = 2,
    }

    public enum WSLUCheckStatus
    {
        wsLuPatchNone = 0,
        wsLuPatchAvailable = 1,
        wsLuUnknownError = 2,
    }
}
