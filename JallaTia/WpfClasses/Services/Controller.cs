/*
 * Keeps a lasting XML log of exceptions in one file. AddNewExceptionInformation reads the whole
 * file as text and deserializes it into ExceptionList. It copies every stored Error into an
 * ExceptionsListCollection, appends the new Error and serializes the collection back over the
 * file. Both types share one XML shape: a root named ExceptionList holding Error elements. Because
 * of that, a file written from the collection reads back as ExceptionList. Each call rewrites the
 * full file.
 */
using JallaTia.WpfClasses.GartevelMessageBox;
using System;
using System.Data.SqlClient;
using System.Deployment.Internal;
using System.Diagnostics;
using System.IO;
using System.Net.Mail;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using MongoDB.Driver;
using MongoDB.Bson;
using MongoDB.Driver.Core;
using MongoDB.Driver.Core.Clusters;
using telegram;
using JallaTia.WpfClasses.Models;
using System.Collections;
using JallaTia.WpfClasses.UserControls;
using JallaTia.Classes;

namespace JallaTia.WpfClasses.Services
{
    public class Controller
    {
        #region DataMembers

        /// <summary>
        /// Used for both reading and writing. StreamWriter does not create the directory, so while
        /// it is absent SerializeToXml returns false.
        /// </summary>
        private static string _fileName = @"C:\BackupService\Exception.xaml";
        public bool _Success = false;


        #region Methods
        /// <summary>
        /// Any parse error, including a root element that doesn't match, is caught and gives null.
        /// Callers therefore treat a corrupt file like one with no prior entries.
        /// </summary>
        public static object DeserializeToObject(string xmlBuffer)
        {
            ExceptionList Instance = null;

            try
            {
                using (MemoryStream Stream = new MemoryStream(Encoding.UTF8.GetBytes(xmlBuffer)))
                {
                    XmlSerializer Serializer = new XmlSerializer(typeof(ExceptionList));
                    XmlTextReader Reader = new XmlTextReader(Stream);

                    object value = Serializer.Deserialize(Reader);

                    Instance = value as ExceptionList;
                }
            }
            catch
            {
                return null;
            }

            return Instance;
        }

        /// <summary>
        /// Overwrites the log file with value serialized as type node. Callers pass
        /// value.GetType(), so the serializer matches the object. Any I/O or serialization error
        /// yields false instead of throwing.
        /// </summary>
        public static bool SerializeToXml(object value, Type node)
        {

            try
            {
                using (TextWriter textWriter = new StreamWriter(_fileName))
                {
                    XmlSerializer XML = new XmlSerializer(node);
                    XML.Serialize(textWriter, value);
                    textWriter.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Get The Exceptions Information From Xml Format File .
        /// </summary>
        public string GetExceptionsInformation()
        {
            string ExceptionInformation = string.Empty;
            try
            {
                // A missing or unreadable file shows its error in a message box and leaves the
                // result empty.
                StreamReader streamReader = new StreamReader(_fileName);

                ExceptionInformation = streamReader.ReadToEnd();

                streamReader.Close();


            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                ExceptionInformation = string.Empty;
            }


            return ExceptionInformation;
        }


        /// <summary>
        /// Add New Exceptions Information .
        /// </summary>

        public bool AddNewExceptionInformation(Exception e)
        {
            ExceptionList exceptionList = null;

            bool result = false;

            string strExceptionInformation = string.Empty;


            // An empty string means no usable file; the else branch then writes a new file holding
            // only this exception.
            strExceptionInformation = GetExceptionsInformation();

            ExceptionsListCollection theExceptions = new ExceptionsListCollection();
            // Converted once here and appended after all stored entries in either branch, so the
            // file keeps call order with the newest entry last.
            ExceptionList.Error Ex = new ExceptionList.Error(e);

            if (strExceptionInformation != null && strExceptionInformation != string.Empty)
            {
                try
                {
                    exceptionList = (ExceptionList)DeserializeToObject(strExceptionInformation);


                    if (exceptionList != null)
                    {

                        // Stored entries are copied one by one because the file is written from
                        // ExceptionsListCollection. For example, a file with 3 Errors becomes a
                        // collection of 4 after the add below.
                        for (int i = 0; i < exceptionList.Exceptions.Length; i++)
                        {

                            ExceptionList.Error ob = exceptionList.Exceptions[i];

                            theExceptions.Add(ob);

                        }
                    }

                    // an unreadable file starts a new list, so this exception is still logged
                    theExceptions.Add(Ex);

                    result = SerializeToXml(theExceptions, theExceptions.GetType());

                }
                catch (Exception ee)
                {
                    // Any failure while rebuilding or writing is shown in a message box and
                    // reported as false; nothing is rethrown.
                    System.Windows.MessageBox.Show(ee.Message);

                    result = false;
                }

            }
            else
            {
                theExceptions.Add(Ex);

                result = SerializeToXml(theExceptions, theExceptions.GetType());
            }


            return result;


        }
        #endregion

        #endregion
    }
    /// <summary>
    /// Read-side model of the log file: its Error array receives every Error element under the
    /// ExceptionList root.
    /// </summary>
    [Serializable()]
    public class ExceptionList
    {
        #region DataMembers

        [XmlElement("Error")]
        public Error[] Exceptions;
        #endregion
        #region Embedded Class
        /// <summary>
        /// One logged exception, flattened into strings so XmlSerializer can write it.
        /// InnerException nests another Error, so wrapped exceptions become nested InnerException
        /// elements.
        /// </summary>
        [Serializable()]
        public class Error
        {
            #region DataMembers
            string _Message;
            string _HelpLink;
            string _Source;
            string _StackTrace;
            DateTime _DateTime;
            string _ExceptionType;
            string _TargetSite;
            string _HResult;
            string _MachineName;
            string _UserName;
            Error _InnerException;
            #endregion

            #region Accessors and Mutators

            [XmlElement("Message")]
            public string Message
            {
                get { return _Message; }
                set { _Message = value; }
            }

            [XmlElement("HelpLink")]
            public string HelpLink
            {
                get { return _HelpLink; }
                set { _HelpLink = value; }
            }

            [XmlElement("Source")]
            public string Source
            {
                get { return _Source; }
                set { _Source = value; }
            }

            [XmlElement("StackTrace")]
            public string StackTrace
            {
                get { return _StackTrace; }
                set { _StackTrace = value; }
            }

            [XmlElement("DateTime")]
            public DateTime DateTime
            {
                get { return _DateTime; }
                set { _DateTime = value; }
            }

            [XmlElement("ExceptionType")]
            public string ExceptionType
            {
                get { return _ExceptionType; }
                set { _ExceptionType = value; }
            }

            [XmlElement("TargetSite")]
            public string TargetSite
            {
                get { return _TargetSite; }
                set { _TargetSite = value; }
            }
            [XmlElement("HResult")]

            public string HResult
            {
                get { return _HResult; }
                set { _HResult = value; }
            }
            [XmlElement("MachineName")]

            public string MachineName
            {
                get { return _MachineName; }
                set { _MachineName = value; }
            }
            [XmlElement("UserName")]
            public string UserName
            {
                get { return _UserName; }
                set { _UserName = value; }
            }
            [XmlElement("InnerException")]
            public Error InnerException
            {
                get { return _InnerException; }
                set { _InnerException = value; }
            }
            #endregion

            #region ctor

            /// <summary>
            /// Parameterless constructor that XmlSerializer needs to create instances while
            /// reading.
            /// </summary>
            public Error()
            { }

            /// <summary>
            /// Captures the exception at logging time: DateTime.Now gives local time, ExceptionType
            /// is the assembly-qualified type name, TargetSite keeps only the method name, and
            /// HResult is always stored as "0". The recursion copies each inner exception, so an
            /// exception wrapping two others yields three nested Errors.
            /// </summary>
            public Error(Exception ex)
            {
                _Message = ex.Message;
                _HelpLink = ex.HelpLink;
                _Source = ex.Source;
                _StackTrace = ex.StackTrace;
                _DateTime = DateTime.Now;
                _ExceptionType = ex.GetType().AssemblyQualifiedName;
                _TargetSite = (ex.TargetSite == null) ? null : ex.TargetSite.Name;
                _HResult = "0";
                _MachineName = GetMachineName();
                _UserName = GetWindowsIdentity();
                if (ex.InnerException != null)
                {
                    _InnerException = new Error(ex.InnerException);
                }
            }
            #endregion
            #region Methods


            /// <summary>
            /// A SecurityException's message is stored in place of the name, so building the entry
            /// does not fail for lack of permission.
            /// </summary>
            static string GetMachineName()
            {
                string value = string.Empty;

                try
                {
                    value = Environment.MachineName;
                }
                catch (System.Security.SecurityException se)
                {
                    value = se.Message;
                }

                return value;
            }

            /// <summary>
            /// Same fallback as GetMachineName: the SecurityException message replaces the Windows
            /// account name.
            /// </summary>
            static string GetWindowsIdentity()
            {
                string value = string.Empty;

                try
                {
                    value = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                }
                catch (System.Security.SecurityException se)
                {
                    value = se.Message;
                }

                return value;
            }
            #endregion

        }


        #endregion
    }

    /// <summary>
    /// Write-side container whose XmlRoot is named ExceptionList. CollectionBase supplies Count and
    /// enumeration, and the typed Add and indexer let XmlSerializer treat it as a collection of
    /// Error.
    /// </summary>
    [Serializable]
    [XmlRoot("ExceptionList")]
    public class ExceptionsListCollection : System.Collections.CollectionBase
    {

        public void Add(ExceptionList.Error inst)
        {
            this.InnerList.Add(inst);
        }

        public ExceptionList.Error this[int index]
        {
            get
            {
                return (ExceptionList.Error)this.InnerList[index];
            }
        }
    }
}
