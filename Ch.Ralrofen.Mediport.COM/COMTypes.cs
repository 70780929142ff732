using System;
using System.Runtime.InteropServices;

namespace Ch.Ralrofen.Mediport.COM
{
    #region Enums
    /// <summary>
    /// The enums of the COM interfaces. No member is named here: a COM client passes their values
    /// as numbers.
    /// </summary>
    [ComVisibleAttribute(true)]
    public enum COMSeverity
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMRollPoint
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMTransferStatus
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMWorkflow
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMDocumentRole
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMClientError
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMLanguage
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMDistribution
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMOrganisationRole
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMOrganisationType
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMPartnerStatus
    {
    }

    [ComVisibleAttribute(true)]
    public enum COMTransferType
    {
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Handlers of the events of ICOMMailbox and ICOMConverter, in the form of the sink methods of
    /// ICOMMailboxEvents and ICOMConverterEvents.
    /// </summary>
    public delegate void COMConversionEventHandler(object sender, COMConversionEventArgs e);

    public delegate void COMTransferEventHandler(object sender, COMTransferEventArgs e);

    public delegate void COMTransferDocumentEventHandler(object sender, COMTransferDocumentEventArgs e);
    #endregion

    #region Event arguments
    /// <summary>
    /// Arguments of the conversion events; they carry no values.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class COMConversionEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of the transfer events: the kind of transfer, the number of documents and their
    /// total size.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class COMTransferEventArgs : EventArgs, ICOMTransferEventArgs
    {
        private COMTransferType transferType;
        private int numDocs;
        private long totalSize;

        public COMTransferEventArgs(COMTransferType transferType, int numDocs, long totalSize)
        {
            this.transferType = transferType;
            this.numDocs = numDocs;
            this.totalSize = totalSize;
        }

        public COMTransferType TransferType
        {
            get { return this.transferType; }
        }

        public int NumDocs
        {
            get { return this.numDocs; }
        }

        public long TotalSize
        {
            get { return this.totalSize; }
        }
    }

    /// <summary>
    /// Arguments of the document transfer events: the document's size and how much of it has been
    /// transferred.
    /// </summary>
    [ComVisibleAttribute(true)]
    public class COMTransferDocumentEventArgs : EventArgs, ICOMTransferDocumentEventArgs
    {
        private long size;
        private long sizeTransferred;

        public COMTransferDocumentEventArgs(long size, long sizeTransferred)
        {
            this.size = size;
            this.sizeTransferred = sizeTransferred;
        }

        public long Size
        {
            get { return this.size; }
        }

        public long SizeTransferred
        {
            get { return this.sizeTransferred; }
        }
    }
    #endregion
}
