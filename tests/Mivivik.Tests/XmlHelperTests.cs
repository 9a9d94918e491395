/*
 * Checks XmlHelper.MergeDocuments on documents built from bytes and from a file. Attributes in the
 * changes override or add to the original's, and child elements are merged by name.
 * ACTION="Delete" removes an element, and new elements are appended. Roots with different names
 * throw Bug.
 */
using Mivivik.Exceptions;
using Mivivik.Helpers;
using System.IO;
using System.Text;
using Xunit;

namespace Mivivik.Tests
{
    public class XmlHelperTests : DataFolderTest
    {
        [Fact]
        public void MergesChangesIntoTheOriginalAndDropsDeletedElements()
        {
            var original = XmlHelper.CreateXmlDocumentFrom(Encoding.UTF8.GetBytes(
                "<root a=\"1\" b=\"2\"><keep x=\"1\"/><gone/></root>"));
            Directory.CreateDirectory(DataPath);
            var file = Path.Combine(DataPath, "changes.xml");
            File.WriteAllText(file, "<root b=\"3\"><gone ACTION=\"Delete\"/><new/><keep y=\"2\"/></root>");
            var changes = XmlHelper.CreateXmlDocumentFrom(file);

            // b becomes 3 and keep gains y. gone is removed, and new is appended after keep even
            // though it comes first in the changes.
            var merged = XmlHelper.MergeDocuments(original, changes);

            Assert.Equal("<root a=\"1\" b=\"3\"><keep x=\"1\" y=\"2\" /><new /></root>", merged.OuterXml);
        }

        [Fact]
        public void RootsOfDifferentNamesCannotBeMerged()
        {
            var original = XmlHelper.CreateXmlDocumentFrom(Encoding.UTF8.GetBytes("<a/>"));
            var changes = XmlHelper.CreateXmlDocumentFrom(Encoding.UTF8.GetBytes("<b/>"));

            Assert.Throws<Bug>(() => XmlHelper.MergeDocuments(original, changes));
        }
    }
}
