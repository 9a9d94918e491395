/*
 * Loads XmlDocuments from bytes or from a file, and merges two documents into a new one. The merge
 * walks both trees level by level. At each element, attributes and child elements are sorted by
 * name and paired, so matching names are combined and unmatched ones are copied. A change element
 * with action="delete" drops that branch. Roots with different names, or a missing root, raise
 * Bug.
 */
using Mivivik.Delegates;
using Mivivik.Exceptions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Mivivik.Helpers
{
    public static class XmlHelper
    {
        public static XmlDocument CreateXmlDocumentFrom(byte[] byteArray)
        {
            var xmlDocument = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external resources, such as DTDs,
            // that the document references.
            xmlDocument.XmlResolver = null;
            var memoryStream = new MemoryStream(byteArray);
            xmlDocument.Load(memoryStream);
            return xmlDocument;
        }

        public static XmlDocument CreateXmlDocumentFrom(string fileName)
        {
            var xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(fileName);
            return xmlDocument;
        }


        /// <summary>
        /// Vezme document a vytvoři nový, ve kterém budou slity dva zadané documenty.
        /// Má vyzualizovat atribut action="delete" pro zjednodušení čtení.
        /// </summary>
        public static XmlDocument MergeDocuments(XmlDocument original, XmlDocument changes)
        {
            return new MergedXmlDocument(original, changes);
        }
    }

    internal sealed class MergedXmlDocument: XmlDocument
    {
        

        /// <summary>
        /// Builds the result inside this document: a fresh root with the shared root name, then a
        /// recursive merge into it.
        /// </summary>
        public MergedXmlDocument(XmlDocument original, XmlDocument changes)
        {
            if (original.DocumentElement == null ||
                changes.DocumentElement == null)
                throw new Bug();
            if (original.DocumentElement.Name != changes.DocumentElement.Name)
                throw new Bug();
            var elementRoot = this.CreateElement(original.DocumentElement.Name);
            this.AppendChild(elementRoot);
            this.MergeNode(DocumentElement, original.DocumentElement, changes.DocumentElement);
        }

        /// <summary>
        /// Either source may be null when the element exists on one side only; it is then treated
        /// as having no attributes or children. Example: original children a, b and change children
        /// b, c produce a, a merged b, and c.
        /// </summary>
        private void MergeNode(XmlElement targetNode, XmlElement originalNode, XmlElement changesNode)
        {
            this.MergeAttributes(originalNode, changesNode, targetNode);
            var originalChildren = originalNode != null
                ? originalNode.ChildNodes.OfType<XmlElement>().ToList()
                : new List<XmlElement>();
            var changesChildren = changesNode != null
                ? changesNode.ChildNodes.OfType<XmlElement>().ToList()
                : new List<XmlElement>();
            originalChildren.Sort(ElementComparission);
            changesChildren.Sort(ElementComparission);
            DataHelper.OrderedIteration(originalChildren, changesChildren,
                ElementComparission,
                (o, ch) => CreateNode(o.Name, o, ch, targetNode),
                o => CreateNode(o.Name, o, null, targetNode),
                ch => CreateNode(ch.Name, null, ch, targetNode));
        }

        /// <summary>
        /// Orders by element name only, so siblings with the same name compare equal, and content
        /// or attributes play no part in pairing.
        /// </summary>
        private int ElementComparission(XmlElement e1, XmlElement e2)
        {
                return e1.Name.CompareTo(e2.Name);
        }

        private int AttributeComparission(XmlAttribute a1, XmlAttribute a2)
        {
            return a1.Name.CompareTo(a2.Name);
        }

        /// <summary>
        /// Attributes on both sides take the value from changes; those on one side only are copied
        /// as they are. Example: original x=1 y=2 and changes y=3 z=4 give x=1 y=3 z=4.
        /// </summary>
        private void MergeAttributes(XmlElement originalNode, XmlElement changesNode, XmlElement targetNode)
        {
            var originalAttributes = originalNode != null ? originalNode.Attributes.OfType<XmlAttribute>().ToList()
                : new List<XmlAttribute>();
            var changesAttributes = changesNode != null ? changesNode.Attributes.OfType<XmlAttribute>().ToList()
                : new List<XmlAttribute>();
            originalAttributes.Sort(AttributeComparission);
            changesAttributes.Sort(AttributeComparission);
            DataHelper.OrderedIteration(originalAttributes, changesAttributes,
                AttributeComparission,
                (o, ch) => CopyAttribute(ch, targetNode),
                o => CopyAttribute(o, targetNode),
                ch => CopyAttribute(ch, targetNode));
        }

        /// <summary>
        /// The attribute is created in this document, because a node owned by another XmlDocument
        /// cannot be appended directly; only its name and value carry over.
        /// </summary>
        private void CopyAttribute(XmlAttribute att, XmlElement targetNode)
        {
            XmlAttribute newAttribute = this.CreateAttribute(att.Name);
            newAttribute.Value = att.Value;
            targetNode.Attributes.Append(newAttribute);
        }

        /// <summary>
        /// A change element whose action attribute equals delete, with name and value compared
        /// after ToLower, is skipped with its whole subtree even if the original has it. Any other
        /// action value is merged and copied like an ordinary attribute.
        /// </summary>
        private void CreateNode(string nodeName, XmlElement originalNode, XmlElement changesNode, XmlElement targetNode)
        {
            if (changesNode != null)
            {
                var actionAttr = changesNode.Attributes.OfType<XmlAttribute>().
                    FirstOrDefault(a => a.Name.ToLower() == "action");
                if (actionAttr != null)
                {
                    if (actionAttr.Value.ToLower() == "delete")
                        return;
                }
            }
            XmlElement node = this.CreateElement(nodeName);
            targetNode.AppendChild(node);
            this.MergeNode(node, originalNode, changesNode);
        }
    }
}
