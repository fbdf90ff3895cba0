using Xunit;

namespace AlneRa.Tests
{
    public class InfraTests
    {
        const string Filer = "Autodesk.Private.Windows.XmlFiler";

        // A layout written the way ToolBarSource.SaveState writes it (Content > Items with a
        // Count and one node per cookie) is found again by name and by cookie after Save and Load,
        // and creating a node that exists moves to it instead of adding a second one.
        [Fact]
        public void FilerSaveThenLoadFindsNodesByNameAndCookie()
        {
            object w = System.Activator.CreateInstance(Internals.Type(Filer), true);
            Internals.Call(w, "MoveToRoot");
            Internals.Call(w, "CreateNode", "Content");
            Internals.Call(w, "CreateNode", "Items");
            Internals.Call(w, "WriteInt", "Count", 2);
            foreach (string cookie in new[] { "a", "b" })
            {
                Internals.Call(w, "PushCurrentNode");
                Internals.Call(w, "CreateNode", "Item", cookie, true);
                Internals.Call(w, "PopCurrentNode");
            }
            string xml = (string)Internals.Call(w, "Save");

            object r = System.Activator.CreateInstance(Internals.Type(Filer), true);
            Internals.Call(r, "MoveToRoot");
            Internals.Call(r, "Load", xml);
            Assert.True((bool)Internals.Call(r, "MoveToFirstChild"));
            Assert.False((bool)Internals.Call(r, "MoveToNode", "Missing"));
            Assert.True((bool)Internals.Call(r, "MoveToNode", "Items"));
            object[] count = { "Count", 0 };
            Assert.True((bool)Internals.Call(r, "ReadInt", count));
            Assert.Equal(2, count[1]);

            Internals.Call(r, "PushCurrentNode");
            Assert.True((bool)Internals.Call(r, "MoveToNode", "Item", "b"));
            Assert.Equal("b", Internals.Get(r, "CurrentNodeCookie"));
            Internals.Call(r, "PopCurrentNode");

            Internals.Call(r, "PushCurrentNode");
            Internals.Call(r, "CreateNode", "Item", "a");
            Assert.Equal("a", Internals.Get(r, "CurrentNodeCookie"));
            Internals.Call(r, "PopCurrentNode");
            Assert.Equal(2, ((System.Xml.XmlNode)Internals.Get(r, "CurrentNode")).ChildNodes.Count);
        }
    }
}
