/*
 * Declares the COM-visible contracts through which COM clients use a mailbox, a converter and
 * logging, and the document, partner and schema objects passed between them. None of these
 * interfaces contains code; the implementing classes do the work, and clients only ever see these
 * shapes. ICOMMailbox and ICOMConverter take and return ICOMDocument, ICOMSchema and the
 * collection interfaces. Each interface carries a fixed GUID as its COM identity. The two
 * IDispatch event interfaces list methods named after the events of ICOMConverter and ICOMMailbox,
 * with fixed dispatch IDs.
 */
using System;
using System.Runtime.InteropServices;
using System.Resources;
using System.Xml.Schema;

using Ralrofen.Mediport;
using Ralrofen.Mediport.Xml;

using Ralrofen.Mediport.EkarusCompatibility;

namespace Ch.Ralrofen.Mediport.COM
{
    /// <summary>
    /// No InterfaceTypeAttribute is given, so the interface is exported with the default dual
    /// layout. Changing the GUID, or reordering or removing members, shifts what early-bound COM
    /// clients were built against.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("492529F6-BE74-4078-9015-2AC2B128B516")]
    public interface ICOMConverter
    {
        /// <summary>
        /// Each Convert method takes the document and a schema collection and returns void with no
        /// out parameter. A caller therefore sees the outcome only through the passed objects or
        /// the conversion events.
        /// </summary>
        void ConvertEkarus230ToXml430GeneralInvoiceRequest(ICOMDocument document, ICOMSchemaCollection schemas);

        void ConvertEkarus240ToXml430McdRequest(ICOMDocument document, ICOMSchemaCollection schemas);

        void ConvertEkarusContainerToXml430Container(ICOMDocument document, ICOMSchemaCollection schemas);

        void ConvertXml430InvoiceResponseToEkarus250(ICOMDocument document, ICOMSchemaCollection schemas);

        /// <summary>
        /// These three event names match the method names of ICOMConverterEvents, which gives them
        /// dispatch IDs 9 to 11.
        /// </summary>
        event COMConversionEventHandler ConversionStarted;

        event COMConversionEventHandler ConversionProgressed;

        event COMConversionEventHandler ConversionCompleted;
    }

    /// <summary>
    /// Declared InterfaceIsIDispatch, so a sink is called by late binding through the dispatch IDs
    /// below rather than through a vtable.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("DA81CE0E-B157-4df8-BA58-E3ADA7827E6C"),
     InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICOMConverterEvents
    {
        /// <summary>
        /// ICOMMailboxEvents uses 6 to 8 for methods with the same names. The numbers differ per
        /// interface, and clients that bound to them by ID depend on them staying fixed.
        /// </summary>
        [DispIdAttribute(9)]
        void ConversionStarted(object sender, COMConversionEventArgs e);

        [DispIdAttribute(10)]
        void ConversionProgressed(object sender, COMConversionEventArgs e);

        [DispIdAttribute(11)]
        void ConversionCompleted(object sender, COMConversionEventArgs e);
    }

    /// <summary>
    /// Each log destination (file, event log, trace) has its own Start/End pair and its own enabled
    /// flag, next to the overall EndLogging and LoggingEnabled.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("06E0D61C-33D8-39B5-B96A-B6D15ECCEC30")]
    public interface ICOMLogManager
    {
        void StartFileLogging(COMSeverity severity, string path);
        void StartRollOnSizeFileLogging(COMSeverity severity, string path, int maxFileSize);
        void StartRollOnTimeFileLogging(COMSeverity severity, string path, COMRollPoint rollPoint);
        /// <summary>
        /// Ends file logging for one path given to a Start call, while EndFileLogging below takes
        /// no path.
        /// </summary>
        void EndFileLoggingByPath(string path);
        void EndFileLogging();
        void StartEventlogLogging(COMSeverity severity);
        void EndEventlogLogging();
        void StartTraceLogging(COMSeverity severity);
        void EndTraceLogging();
        void EndLogging();

        bool LoggingEnabled { get; }
        bool TraceLoggingEnabled { get; }
        bool EventlogLoggingEnabled { get; }
        bool FileLoggingEnabled { get; }
    }

    /// <summary>
    /// Most members take an int timeout. The three FromCache methods take a bool test flag instead,
    /// and Disconnect and CancelTransfer take neither.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("B9FAE698-AAC1-33EB-8155-F73421D7E4F5")]
    public interface ICOMMailbox
    {
        void AcknowledgeDocument(ICOMDocument document, int timeout);

        /// <summary>
        /// CertificateEan, ClientEan, IsConnected and IsTest have no setters on this interface, so
        /// a COM client cannot assign them directly; certificateEan and test are passed here
        /// instead.
        /// </summary>
        void Connect(string application, string senderEan, string certificateEan, bool test, int timeout);

        void Disconnect();

        void GetDocumentContent(ICOMDocument document, int timeout);

        ICOMPartnerCollection GetPartners(ICOMSchema supportedSchema, int timeout);

        ICOMPartnerCollection GetPartnersFromCacheSupportingSchema(string clientEan, ICOMSchema supportedSchema, bool test);

        ICOMPartnerCollection GetPartnersFromCache(bool test);

        ICOMSchemaCollection GetSchemasFromCache(bool test);

        ICOMDocumentCollection GetReceivedDocumentList(int timeout);

        /// <summary>
        /// Obsolete only makes .NET compilers warn on use. The method keeps its slot in the COM
        /// interface, and removing it would shift the layout of every later member.
        /// </summary>
        [Obsolete]
        ICOMDocumentCollection GetReceivedDocumentListFiltered(string mdids, bool newDocsOnly,
            string partnerEan, string domain, string dataType, string scope, string processingType, string version, string action,
             COMTransferStatus transferStates, COMWorkflow workflow, string senderDocID, COMDocumentRole role, int start, int count, DateTime from, DateTime to, int timeout);

        [Obsolete]
        ICOMDocumentCollection GetSentDocumentListFiltered(string mdids,
            string partnerEan, string domain, string dataType, string scope, string processingType, string version, string action,
            COMTransferStatus transferStates, COMWorkflow workflow, string senderDocID, COMDocumentRole role, int start, int count, DateTime from, DateTime to, int timeout);

        /// <summary>
        /// Unlike GetReceivedDocumentList, this takes an mdids string along with the timeout.
        /// </summary>
        ICOMDocumentCollection GetSentDocumentList(string mdids, int timeout);

        void GetDocumentsContent (ICOMDocumentCollection documents, int timeout);

        void SendDocument(ICOMDocument document, int timeout);

        void SendDocuments(ICOMDocumentCollection documents, int timeout);

        /// <summary>
        /// Three forms of the same request: with both mdid and esr, with esr only, or with mdid
        /// only.
        /// </summary>
        void SendTGRequest(int mdid, string esr, int timeout);

        void SendTGRequestByEsr(string esr, int timeout);

        void SendTGRequestByMdid(int mdid, int timeout);

        void CancelTransfer();

        void SetDocumentError(ICOMDocument document, COMClientError error, int timeout);

        void UpdateDocumentStatus(ICOMDocument document, int timeout);

        /// <summary>
        /// The eight events here match ICOMMailboxEvents by name: transfer events use IDs 1 to 5
        /// and conversion events 6 to 8.
        /// </summary>
        event COMTransferEventHandler TransferStarted;

        event COMTransferDocumentEventHandler TransferDocumentStarted;

        event COMTransferDocumentEventHandler TransferDocumentProgressed;

        event COMTransferDocumentEventHandler TransferDocumentCompleted;

        event COMTransferEventHandler TransferCompleted;

        event COMConversionEventHandler ConversionStarted;

        event COMConversionEventHandler ConversionProgressed;

        event COMConversionEventHandler ConversionCompleted;

        string PlugInSubDirectory { get; set; }

        bool UseTimeout { get; set; }

        string ConfigurationFile { get; set; }

        bool IsConnected { get; }

        bool IsTest { get; }

        COMLanguage Language { get; set; }

        int LanguageLcid { get; set; }

        ICOMPartnerCollection Partners { get; }

        string ProxyUrl { get; set; }

        string ProxyUser { get; set; }

        string ProxyPassword { get; set; }

        bool UseDefaultProxy { get; set; }

        int ChunkSize { get; set; }

        string CertificateEan { get; }

        string ClientEan { get; }

        string ServerUrl { get; set; }

        string ServerTestUrl { get; set; }

        string DataDirectory { get; set; }
        string LogDirectory { get; set; }
        string TempDirectory { get; set; }

        ICOMSchemaCollection Schemas { get; }
        /// <summary>
        /// The schema list can be set either as one DocumentListSchema or as an ICOMSchemaArray.
        /// The array is an object with Length, an indexer and Add, so COM callers fill it by
        /// calling Add.
        /// </summary>
        ICOMSchema DocumentListSchema { get; set; }
        ICOMSchemaArray DocumentListSchemas { get; set; }
    }

    /// <summary>
    /// IDispatch sink for mailbox events. Dispatch IDs 1 to 8 must stay stable for late-bound
    /// clients.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("E9719B91-925A-3D1E-A369-558949C922CD"),
     InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ICOMMailboxEvents
    {
        [DispIdAttribute(1)]
        void TransferStarted(object sender, COMTransferEventArgs e);

        [DispIdAttribute(2)]
        void TransferDocumentStarted(object sender, COMTransferDocumentEventArgs e);

        [DispIdAttribute(3)]
        void TransferDocumentProgressed(object sender, COMTransferDocumentEventArgs e);

        [DispIdAttribute(4)]
        void TransferDocumentCompleted(object sender, COMTransferDocumentEventArgs e);

        [DispIdAttribute(5)]
        void TransferCompleted(object sender, COMTransferEventArgs e);

        [DispIdAttribute(6)]
        void ConversionStarted(object sender, COMConversionEventArgs e);

        [DispIdAttribute(7)]
        void ConversionProgressed(object sender, COMConversionEventArgs e);

        [DispIdAttribute(8)]
        void ConversionCompleted(object sender, COMConversionEventArgs e);
    }

    /// <summary>
    /// Action, DataType, Domain, ProcessingType, Scope and Version are get-only here and share
    /// their names with ICOMSchema properties. ExtractValuesFromXml and its scope variant receive
    /// an ICOMSchemaCollection.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("F94E4624-3785-3B5B-A6D2-5984759CEC69")]
    public interface ICOMDocument
    {
        string Action { get; }

        string DataType { get; }

        /// <summary>
        /// DateTime properties cross COM as OLE Automation DATE values.
        /// </summary>
        DateTime DateReceived { get; }

        COMDistribution Distribution { get; set; }

        string Domain { get; }

        string Esr { get; set; }

        bool IsPaperInvoice { get; set; }

        DateTime LastStatusChange { get; }

        /// <summary>
        /// Mdid is a plain int with no null value. MdidExists is the separate bool a caller can
        /// read next to it.
        /// </summary>
        int Mdid { get; set; }

        bool MdidExists { get; }

        bool PrintCenter { get; set; }

        COMTransferStatus PrintCenterStatus { get; }

        COMLanguage PrintLanguage { get; set; }

        string ProcessingType { get; }

        string ReceiverEan { get; set; }

        COMDocumentRole Role { get; set; }

        string SchemaName { get; }

        ICOMSchema Schema { get; set; }

        string Scope { get; }

        string SenderDocID { get; set; }

        string SenderEan { get; }

        /// <summary>
        /// long is a 64-bit integer on the COM side as well.
        /// </summary>
        long Size { get; }

        string Subject { get; set; }

        COMTransferStatus TransferStatus { get; }

        string TrustcenterEan { get; set; }

        COMTransferStatus TrustcenterStatus { get; }

        string Version { get; }

        COMWorkflow Workflow { get; set; }

        bool IsLoaded { get; }

        /// <summary>
        /// Content can be set as a string here or read from a path through LoadXml. IsLoaded,
        /// LoadXml, UnloadXml and SaveXml sit beside it.
        /// </summary>
        string XmlContent { get; set; }

        void LoadXml(string path);

        void UnloadXml();

        void SaveXml(string path);

        void ExtractValuesFromXml(ICOMSchemaCollection schemas);

        void ExtractValuesFromXmlWithScope(ICOMSchemaCollection schemas, string scope);

        /// <summary>
        /// Declared directly on the interface because the interface does not derive from
        /// IDisposable, so COM callers can reach it. What it releases depends on the implementing
        /// class.
        /// </summary>
        void Dispose();
    }

    /// <summary>
    /// List-style members over ICOMDocument, plus a long Size next to the int Count.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("403002AC-566A-3039-98B8-93A30A14C6D2")]
    public interface ICOMDocumentCollection
    {
        long Size { get; }
        int Count { get; }
        /// <summary>
        /// An indexer is exported to COM as the default member, so clients can index the collection
        /// directly.
        /// </summary>
        ICOMDocument this[int index] { get; set; }
        int Add(ICOMDocument document);
        void Clear();
        bool Contains(ICOMDocument document);
        int IndexOf(ICOMDocument document);
        void Insert(int index, ICOMDocument document);
        void Remove(ICOMDocument document);
        void RemoveAt(int index);
    }

    /// <summary>
    /// Every member is get-only, so a COM client can read partner data but not change it through
    /// this interface.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("822F6AC6-5772-3E40-91E5-20D376273A6B")]
    public interface ICOMPartner
    {
        int ID { get; }

        string Ean { get; }

        string DistinguishedName { get; }

        string Zsr { get; }

        string Bsv { get; }

        string Organisation { get; }

        string Department { get; }

        string Salutation { get; }

        string Title { get; }

        string FirstName { get; }

        string LastName { get; }

        string Street { get; }

        string Zip { get; }

        string City { get; }

        string Canton { get; }

        string Country { get; }

        COMOrganisationRole OrganisationRole { get; }

        COMOrganisationType OrganisationType { get; }

        COMPartnerStatus Status { get; }

        string POBox { get; }

        string Phone { get; }

        string Fax { get; }

        DateTime LastModified { get; }

        string Email { get; }

        string Url { get; }
    }

    /// <summary>
    /// The three lookups key on the same values the partner exposes as ID, Ean and
    /// DistinguishedName.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("6B8F4FB1-4E5A-30DE-983E-3647760AC89E")]
    public interface ICOMPartnerCollection
    {
        ICOMPartner GetPartnerByID(int id);

        ICOMPartner GetPartnerByEan(string ean);

        ICOMPartner GetPartnerByDistinguishedName(string distinguishedName);

        int Count { get; }

        ICOMPartner this[int index] { get; }
    }

    /// <summary>
    /// NumDocs is an int while TotalSize is a long, so sizes past the int range still fit.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("140E1A86-9A59-3B76-8878-2C60398606F6")]
    public interface ICOMTransferEventArgs
    {
        COMTransferType TransferType { get; }

        int NumDocs { get; }

        long TotalSize { get; }
    }

    /// <summary>
    /// Only Add is offered, with no remove or clear, so an array can only grow through this
    /// interface.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("A7712BD6-FE89-4759-84E8-2CE10C1E2DBF")]
    public interface ICOMSchemaArray
    {
        int Length { get; }
        ICOMSchema this[int index] { get; }
        void Add(ICOMSchema schema);
    }

    /// <summary>
    /// Read-only: lookup by name, by name and scope, or by index up to Count.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("0865D511-50E5-3CCE-98C5-80B37525BB60")]
    public interface ICOMSchemaCollection
    {
        ICOMSchema GetSchema(string name);

        /// <summary>
        /// Takes a scope string, as ExtractValuesFromXmlWithScope on ICOMDocument also does.
        /// </summary>
        ICOMSchema GetSchemaWithScope(string name, string scope);

        int Count { get; }

        ICOMSchema this[int index] { get; }
    }

    /// <summary>
    /// Size and SizeTransferred are both long, for progress on a single document.
    /// </summary>
    [ComVisibleAttribute(true),
     GuidAttribute("A00DDB91-0346-3C3D-8C21-757423DCB9A3")]
    public interface ICOMTransferDocumentEventArgs
    {
        long Size { get; }

        long SizeTransferred { get; }
    }

    [ComVisibleAttribute(true),
     GuidAttribute("8453CFA9-D4AB-3B48-9B93-04ABF4FA59CC")]
    public interface ICOMSchema
    {
        string Action { get; }

        string DataType { get; }

        string Description { get; }

        string Domain { get; }

        string ProcessingType { get; }

        string Name { get; }

        string Scope { get; }

        string Version { get; }

        /// <summary>
        /// ID is a string here, while ICOMPartner exposes ID as an int.
        /// </summary>
        string ID { get; }
    }
}
