/*
 * Signs an XML log file by placing comment lines before its root element: a signing type, a
 * timestamp, the current Windows user name and a SHA-1 hex digest. The digest covers a fixed seed,
 * those fields and the root element's XML. SetSignature(FileInfo) loads the file, strips earlier
 * signature comments, adds fresh ones, saves to a temp file beside it and swaps that in.
 * Re-signing therefore replaces the old lines instead of adding more.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Xml;
using Garlario.MAP.Services.Logging.Service.Time;

namespace Garlario.MAP.Services.Logging.Service.Signing
{
    internal class SigningComponent
    {
        private const string CRC = ("CRC");

        private readonly ITimeProvider _timeProvider;

        public SigningComponent(ITimeProvider timeProvider)
        {
            _timeProvider = timeProvider;
        }

        public void SetSignature(FileInfo file)
        {
            XmlDocument document = new XmlDocument();
            document.Load(file.FullName);

            string tempFilename = file.FullName + FilenameProvider.FileExtensions.TempFile;

            using (StreamWriter writer = new StreamWriter(tempFilename, false, Encoding.UTF8))
            {
                SetSignature(document);
                document.Save(writer);
            }

            // With a null backup name, the original file is overwritten and no copy of it is kept.
            File.Replace(tempFilename, file.FullName, null);
        }

        private void SetSignature(XmlDocument document)
        {
            // The hash covers only the root element, so old comments don't affect it. Removing
            // them keeps the file from holding two signatures.
            RemoveFromXmlDocument(CRC, document);

            Signature signature = new Signature(_timeProvider.Now, document.DocumentElement.OuterXml);
            foreach (string signatureLine in signature.GetSignatureLines())
            {
                XmlComment comment = document.CreateComment(signatureLine);
                // Each comment goes directly before the root, after the ones already inserted, so
                // the lines appear in the order GetSignatureLines returns them.
                document.InsertBefore(comment, document.DocumentElement);
            }
        }

        private static void RemoveFromXmlDocument(string type, XmlDocument document)
        {
            // The loop walks backwards from the node just before the root and checks only nodes in
            // front of the root. The previous sibling is read before removal because a removed
            // node no longer links to its siblings.
            XmlNode node = document.DocumentElement.PreviousSibling;
            while (node != null)
            {
                XmlNode previousNode = node.PreviousSibling;

                if (IsSignatureComment(node, type))
                {
                    document.RemoveChild(node);
                }
                node = previousNode;
            }
        }

        private static bool IsSignatureComment(XmlNode node, string type)
        {
            if (node.NodeType != XmlNodeType.Comment)
            {
                return false;
            }

            // Matching is by prefix. With type "CRC", the hash line "CRC::<hex>" matches the
            // "CRC:" prefix.
            return node.Value.StartsWith(Signature.IDLabel)
                   || node.Value.StartsWith(Signature.DateLabel)
                   || node.Value.StartsWith(Signature.SigningTypeLabel)
                   || node.Value.StartsWith(type + ":");
        }

        class Signature
        {
            private const string SignatureSeed = ("<signature-seed>");

            internal const string SigningTypeLabel = ("SigningType:");
            internal const string DateLabel = ("Date:");
            internal const string IDLabel = ("ID:");

            private const string Type = ("CRC:");

            private readonly string _hash;

            private readonly string _signingDate;

            private readonly string _userID;

            public Signature(DateTime signingDate, string xmlData)
            {
                _signingDate = signingDate.ToString("yyyy-MM-dd_HH-mm-ss");
                // If the name is null, concatenation treats it as empty, and the ID line becomes
                // just "ID:".
                _userID = WindowsIdentity.GetCurrent()?.Name;
                var dataString = Type + _signingDate + _userID;
                _hash = CreateHash(SignatureSeed + dataString + xmlData);
            }

            internal IEnumerable<string> GetSignatureLines()
            {
                // Type already ends in a colon, so the lines read "SigningType:CRC:", "Date:…",
                // "ID:…" and "CRC::<hex>".
                return new[] { SigningTypeLabel + Type, DateLabel + _signingDate, IDLabel + _userID, Type + ":" + _hash};
            }

            private static string CreateHash(string data)
            {
                var hashBytes = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(data));
                // SHA-1 yields 20 bytes, which become 40 lowercase hex characters.
                return hashBytes.Select(b => b.ToString("x2")).Aggregate("", (s, e) => s + e);
            }
        }
    }
}
