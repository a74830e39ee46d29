/*
 * Document listing reply. DocumentResponse holds a list of DocumentContent entries and a bin
 * string. Each entry pairs an IdDocument and an IsGrid flag with DocumentMetadata, which gives the
 * owner, creation time, name, privacy, container, element and employee ids, thumbnail bytes, MIME
 * type, clocking, folder and signed flags, a Parent string and an integer Expiration.
 */
using System;
using System.Collections.Generic;

namespace ZalteDor.Models.Http.Response
{
    public class DocumentResponse
    {
        public List<DocumentContent> list { get; set; }

        public string bin { get; set; }

        public DocumentResponse()
        {
        }
    }

    public class DocumentContent
    {
        public string IdDocument { get; set; }

        public bool IsGrid { get; set; }

        public DocumentMetadata Metadata { get; set; }

        public DocumentContent()
        {
        }
    }

    public class DocumentMetadata
    {
        public string Owner { get; set; }

        public DateTime Created { get; set; }

        public string Name { get; set; }

        public bool Private { get; set; }

        public int IdContainer { get; set; }

        public int IdElement { get; set; }

        public int IdEmployee { get; set; }

        public byte[] Thumbnail { get; set; }

        public string MimeType { get; set; }

        public bool IsClocking { get; set; }

        public bool IsFolder { get; set; }

        public string Parent { get; set; }

        public int Expiration { get; set; }

        public bool IsSigned { get; set; }

        public DocumentMetadata()
        {
        }
    }
}
