/*
 * Checks three foundation pieces without opening a document: a dictionary's description parses
 * back through propertyList to an equal dictionary, property-list numbers read the same under a
 * culture with a decimal comma, and a 3D transform composed with its own inverse leaves a point
 * where it was.
 */
using System.Globalization;
using System.Threading;
using NextStep;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    public class FoundationTests {
        [Fact]
        public void DescriptionIsReadBackByPropertyList() {
            // The inner dictionary holds a value with a space, a key with a space, a value with
            // quotes, a backslash and a newline, and an empty string, all of which the description
            // must quote or escape to parse back.
            var inner = new NSMutableDictionary();
            inner.setObject(new NSString("two words"), new NSString("spaced"));
            inner.setObject(new NSString("say \"hi\"\\\nnext"), new NSString("quoted key"));
            inner.setObject(new NSString(""), new NSString("empty"));
            var doc = new NSMutableDictionary();
            doc.setObject(inner, new NSString("inner"));
            // The trailing null ends the argument list, as in a nil-terminated list, and is not an
            // element.
            doc.setObject(NSArray.arrayWithObjects(new NSString("a"), new NSString("b c"), null), new NSString("list"));
            doc.setObject(NSNumber.numberWithInt(-3), new NSString("count"));
            doc.setObject(NSString.stringWithFormat("{0}", 2.5), new NSString("ratio"));

            NSMutableDictionary back = new NSString(doc.description().winString).propertyList();

            Assert.True(back.objectForKey(new NSString("inner")).isEqual(inner));
            Assert.True(back.objectForKey(new NSString("list")).isEqual(doc.objectForKey(new NSString("list"))));
            Assert.Equal("-3", back.objectForKey(new NSString("count")).description().winString);
            Assert.Equal(doc.description().winString, back.description().winString);
        }

        [Fact]
        public void PropertyListNumbersReadInvariantly() {
            CultureInfo saved = Thread.CurrentThread.CurrentCulture;
            try {
                // Under de-DE the decimal separator is a comma, so a culture-bound parse would not
                // read 2.5.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                NSMutableDictionary dict = new NSString("{ ratio = 2.5; }").propertyList();
                Assert.Equal(2.5, ((NSString)dict.objectForKey(new NSString("ratio"))).doubleValue());
            } finally {
                Thread.CurrentThread.CurrentCulture = saved;
            }
        }

        [Fact]
        public void TransformComposedWithItsInverseMapsAPointBack() {
            var transform = (Designer3DTransform)new Designer3DTransform().init();
            transform.translate(new float[] { 10, -4, 2.5f });
            transform.rotate(new float[] { 0.8660254f, 0, 0.5f, 0 });
            transform.scale(new float[] { 2, 3, 0.5f });
            // Composing with the inverse should give the identity, so the point comes back within
            // four decimal places.
            transform.composeWith(transform.inverseTransform());
            float[] point = transform.applyTo(new float[] { 1, 2, 3 });
            Assert.Equal(1, point[0], 4);
            Assert.Equal(2, point[1], 4);
            Assert.Equal(3, point[2], 4);
        }
    }
}
