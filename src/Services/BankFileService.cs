/*
 * Reads and writes a bank as XML through XmlSerializer. LoadBank parses the file, validates it
 * against a schema embedded in the assembly, deserializes it and re-roots the hex path beside the
 * bank file. SaveBank serializes the bank and writes it without validation. Both report through a
 * callback and wrap any failure, and the schema set is built on the first load and reused by the
 * same instance.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using JalmeNo.Models;

namespace JalmeNo.Services
{
    public class BankFileService : IBankFileService
    {
        private const string SCHEMA_RESOURCE_NAME = "JalmeNo.Resources.BankSchema.xsd";

        private XmlSchemaSet _schemas;

        public void LoadBank(string path, Action<Bank, Exception> callback)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            Bank bank = null;
            try
            {
                XDocument xdoc;
                // A DTD makes the reader throw, no external resources are resolved, and whitespace
                // nodes are dropped before validation.
                var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null, IgnoreWhitespace = true };
                using (XmlReader reader = XmlReader.Create(path, settings))
                    xdoc = XDocument.Load(reader);
                // With no handler, the first schema error throws, so an invalid file ends in the
                // catch below.
                xdoc.Validate(Schemas, null);

                bank = Deserialize<Bank>(xdoc);
                // Only the file name of the stored hex path is kept and joined to the bank file's
                // folder: a bank at C:\banks\a.bnkx naming D:\fw\main.hex gets C:\banks\main.hex.
                // An empty path is left as it is.
                if (!string.IsNullOrEmpty(bank.HexPath))
                    bank.HexPath = Path.GetDirectoryName(path) + "\\" + Path.GetFileName(bank.HexPath);
            }
            catch (Exception ex)
            {
                callback(null, new FileLoadException("Cannot open the bank file.", ex));
                return;
            }
            // Called outside the try, so an exception thrown by the callback itself is not taken
            // for a load failure.
            callback(bank, null);
        }

        public void SaveBank(string path, Bank bank, Action<Exception> callback)
        {
            // A null path or callback throws directly instead of going through the callback.
            if (path == null)
                throw new ArgumentNullException("path");
            if (callback == null)
                throw new ArgumentNullException("callback");

            try
            {
                XDocument xdoc = Serialize<Bank>(bank);

                xdoc.Save(path);
            }
            catch (Exception ex)
            {
                callback(new InvalidDataException("Cannot save the bank file!", ex));
                return;
            }
            callback(null);
        }

        private XmlSchemaSet Schemas
        {
            get
            {
                // Built once per service instance on first use and reused for later loads.
                if (_schemas == null)
                {
                    _schemas = new XmlSchemaSet();
                    _schemas.Add(GetSchemaFromResource(SCHEMA_RESOURCE_NAME));
                }
                return _schemas;
            }
        }

        private T Deserialize<T>(XDocument doc)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (XmlReader reader = doc.CreateReader())
            {
                return (T)serializer.Deserialize(reader);
            }
        }

        private XDocument Serialize<T>(T value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            XDocument doc = new XDocument();
            // The XDocument only receives the serialized content when the writer is closed, so the
            // document is returned after the using block ends.
            using (XmlWriter writer = doc.CreateWriter())
            {
                serializer.Serialize(writer, value);
            }
            return doc;
        }

        private XmlSchema GetSchemaFromResource(string schemaResourceName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            using (Stream resource = assembly.GetManifestResourceStream(schemaResourceName))
            {
                return XmlSchema.Read(resource, null);
            }
        }
    }
}
