/*
 * Flattens a product metadata XML document into a dictionary of dotted string keys and keeps a few
 * document-level values. ProcessMetadata reads the root sqltoolbox attributes and walks each
 * appdata element recursively through ProcessMetadataElement. Each attribute is keyed by its
 * element path plus the element's productid, and repeated keys are renamed with ordinal suffixes.
 * The indexers then look values up by key, or by key and product id.
 */
#region Using Directives

using System.Collections.Generic;
using System.Text;
using System.Xml;

#endregion

namespace Melretro.BelreTor.Common.Update
{
    public class ProductMetadata
    {
        /// <summary>
        /// Counts how often each attribute key has been written during one ProcessMetadata call, to
        /// detect repeats.
        /// </summary>
        private Dictionary<string, int> siblingCount;
        private Dictionary<string, string> metadata;

        /// <summary>
        /// Returns an empty string, never null, for a missing key.
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (!metadata.ContainsKey(key))
                    return string.Empty;
                return metadata[key];
            }
        }

        public string this[string key, string productId]
        {
            get
            {
                // Example: ("appdata.version", "7") reads appdata.version.7.
                string productKey = string.Format("{0}.{1}", key, productId);
                return this[productKey];
            }
        }

        public string PurchaseURL { get; private set; }
        public string EulaText { get; private set; }
        public string BaseURL { get; private set; }

        public Dictionary<string, string> Metadata
        {
            get { return metadata; }
        }

        public ProductMetadata()
        {
            metadata = new Dictionary<string, string>();
        }

        public void ProcessMetadata(string xml)
        {
            // Sibling counts restart for each document while metadata entries are kept, so a
            // second call overwrites or adds keys.
            if (siblingCount == null)
                siblingCount = new Dictionary<string, int>();
            siblingCount.Clear();
            XmlDocument document = new XmlDocument();
            document.LoadXml(xml);
            XmlNodeList sqlToolBox = document.GetElementsByTagName("sqltoolbox");
            // Requires a sqltoolbox element with baseurl and purchaseurl attributes; without them
            // this throws.
            BaseURL = sqlToolBox[0].Attributes["baseurl"].Value;
            PurchaseURL = sqlToolBox[0].Attributes["purchaseurl"].Value;
            XmlNodeList appData = document.GetElementsByTagName("appdata");
            if (appData.Count > 0)
            {
                foreach (XmlElement e in appData)
                {
                    // A missing or non-numeric productid attribute makes int.Parse throw, ending
                    // the whole call.
                    int productId = int.Parse(e.GetAttribute("productid"));
                    ProcessMetadataElement(e, productId);

                }
            }

            XmlNodeList license = document.GetElementsByTagName("license");
            if (license.Count > 0)
            {
                EulaText = license[0].InnerText;
            }
        }

        private void ProcessMetadataElement(XmlElement element, int id)
        {
            string name = string.Empty;
            string value = string.Empty;
            string key = string.Empty;

            // ChildNodes counts every child node, text and comments included, while the recursion
            // below visits only element children.
            int nodeCount = element.ChildNodes.Count;
            if (nodeCount > 0)
            {
                // Example: <appdata productid="7"> with children stores appdata.count.7.
                key = string.Format("{0}.count", GetMetadataPropertyPrefix(element));
                if (id >= 0)
                    key = string.Format("{0}.{1}", key, id);
                SetMetadataProperty(key, nodeCount);
            }

            XmlAttributeCollection attributes = element.Attributes;
            foreach (XmlAttribute attribute in attributes)
            {
                name = attribute.Name;
                value = attribute.Value;
                // A value attribute is keyed by the element path alone, so <version value="1.2"/>
                // inside appdata 7 becomes appdata.version.7 = 1.2. Other attributes append their
                // name, as in appdata.productid.7.
                if (name == "value")
                    key = string.Format("{0}", GetMetadataPropertyPrefix(element));
                else
                    key = string.Format("{0}.{1}", GetMetadataPropertyPrefix(element), name);
                if (id >= 0)
                    key = string.Format("{0}.{1}", key, id);

                // On the second write of a key, the first value moves to key.ord1 and the new one
                // goes to key.ord2. A third write finds the plain key already renamed, so
                // RenameKey does nothing and the value goes to key.ord3.
                if (siblingCount.ContainsKey(key))
                {
                    RenameKey(key, string.Format("{0}.ord1", key));
                    siblingCount[key]++;
                    key = string.Format("{0}.ord{1}", key, siblingCount[key]);
                }
                else
                {
                    siblingCount.Add(key, 1);
                }

                SetMetadataProperty(key, value);
            }

            foreach (XmlElement childNode in element.SelectNodes("*"))
            {
                ProcessMetadataElement(childNode, id);
            }
        }

        /// <summary>
        /// Gets the dotted key prefix for the specified element, built from the names of its ancestors below 'sqltoolbox'.
        ///</summary>
        private string GetMetadataPropertyPrefix(XmlElement element)
        {
            // Example: an element item under appdata under sqltoolbox yields appdata.item.
            StringBuilder nameBuilder = new StringBuilder(element.Name);
            XmlNode parent = element.ParentNode;
            while (parent != null)
            {
                if (parent == element.OwnerDocument || parent.Name == "sqltoolbox")
                    break;

                nameBuilder.Insert(0, parent.Name + ".");
                parent = parent.ParentNode;
            }

            return nameBuilder.ToString();
        }

        private void SetMetadataProperty(string key, object value)
        {
            // Every value is stored as its string form, replacing any existing entry with the same
            // key.
            string val = value.ToString();
            if (!metadata.ContainsKey(key))
                metadata.Add(key, val);
            else
                metadata[key] = val;
        }

        public void RenameKey(string oldkey, string newkey)
        {
            // A missing old key is a no-op; an existing new key is overwritten with the old key's
            // value.
            if (!metadata.ContainsKey(oldkey))
                return;

            if (metadata.ContainsKey(newkey))
            {
                metadata[newkey] = metadata[oldkey];
                metadata.Remove(oldkey);
                return;
            }

            string value = metadata[oldkey];
            metadata.Remove(oldkey);
            metadata.Add(newkey, value);
        }
    }
}
