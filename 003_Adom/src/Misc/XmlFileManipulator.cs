/*
 * Base class for settings kept in one XML file held in an in-memory XmlDocument. A subclass loads
 * the file if it exists, calls SetRoot, then reads and writes values stored as text of the root's
 * child elements, and finally calls Save. Booleans and integers are stored as their string form,
 * and dates as attributes holding a Windows file time. Read and Set methods rely on rootNode, so
 * SetRoot must be called first.
 */
using System;
using System.IO;
using System.Xml;

namespace Telsavex.ADOM.Common.Misc
{
    public class XmlFileManipulator
    {
        protected XmlDocument document = new XmlDocument();
        protected XmlNode rootNode;

        /// <summary>
        /// Uses the first element with this tag anywhere in the document. If none exists, it
        /// creates one and appends it as the document element, which XmlDocument refuses if another
        /// root element is already present.
        /// </summary>
        protected void SetRoot(string rootNodeName)
        {
            XmlNodeList nodes = document.GetElementsByTagName(rootNodeName);
            if (nodes != null && nodes.Count > 0)
            {
                rootNode = nodes[0];
            }
            else
            {
                rootNode = document.CreateNode(XmlNodeType.Element, rootNodeName, null);
                document.AppendChild(rootNode);
            }
        }

        protected virtual string ReadData(string keyName)
        {
            // The indexer returns the first child element of that name; a missing key yields null
            // rather than an empty string.
            XmlNode node = rootNode[keyName];
            if (node != null)
            {
                return node.InnerText;
            }
            return null;
        }

        /// <summary>
        /// Creates the element when needed, so this always returns true.
        /// </summary>
        protected virtual bool SetData(string keyName, string value)
        {
            XmlNode node = SetNode(keyName);
            node.InnerText = value;
            return true;
        }

        /// <summary>
        /// Get-or-create: a repeated key reuses the first matching child instead of adding a
        /// duplicate.
        /// </summary>
        protected virtual XmlNode SetNode(string keyName)
        {
            XmlNode node = rootNode[keyName];
            if (node == null)
            {
                node = document.CreateNode(XmlNodeType.Element, keyName, null);
                rootNode.AppendChild(node);
            }

            return node;
        }

        protected bool LoadFromFile(string filePath)
        {
            try
            {
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                document.XmlResolver = null;
                document.Load(filePath);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex, "An error occured while trying to load the file " + filePath);
                return false;
            }
        }

        protected bool Save(string fileName)
        {
            try
            {
                // Creates any missing folders in the path before writing, since XmlDocument.Save
                // does not create them.
                if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                {
                    // this is needed for the structure to be created on  FIRST run
                    Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                }

                document.Save(fileName);
                return true;
            }
            catch (Exception exc)
            {
                LogHelper.LogError(exc);
                return false;
            }
        }

        protected virtual bool SetBoolean(string keyName, bool value)
        {
            return SetData(keyName, value.ToString());
        }

        protected virtual bool? ReadBoolean(string keyName)
        {
            // Convert.ToBoolean accepts "True"/"False" in any case; other text throws
            // FormatException to the caller.
            if (!string.IsNullOrEmpty(ReadData(keyName)))
            {
                return Convert.ToBoolean(ReadData(keyName));
            }
            return null;
        }

        protected virtual bool SetInteger(string keyName, int value)
        {
            return SetData(keyName, value.ToString());
        }

        protected virtual int? ReadInteger(string keyName)
        {
            // Non-numeric text throws FormatException and values beyond Int32 throw
            // OverflowException; neither is caught.
            if (!string.IsNullOrEmpty(ReadData(keyName)))
            {
                return Convert.ToInt32(ReadData(keyName));
            }
            return null;
        }

        protected static DateTime? ReadDateAttribute(XmlNode node, string attribute)
        {
            if (node == null || node.Attributes[attribute] == null || string.IsNullOrEmpty(node.Attributes[attribute].Value))
            {
                return null;
            }
            // The attribute holds a 64-bit count of 100-nanosecond ticks since 1601 UTC;
            // FromFileTime turns it back into local time.
            return DateTime.FromFileTime(Convert.ToInt64(node.Attributes[attribute].Value));
        }

        /// <summary>
        /// A null value leaves the node unchanged but still returns true; false only means the node
        /// or attribute name was missing.
        /// </summary>
        protected static bool SetDateAttribute(XmlNode node, string attribute, DateTime? value)
        {
            if (node != null && !String.IsNullOrEmpty(attribute))
            {
                if (value != null)
                {
                    AddAttribute(node, attribute, value.Value.ToFileTime().ToString());
                }

                return true;
            }
            return false;
        }

        protected static void AddAttribute(XmlNode nodeToContainAttribute, string attributeName, string attributeValue)
        {
            XmlAttribute attribute = nodeToContainAttribute.OwnerDocument.CreateAttribute(attributeName);
            attribute.Value = attributeValue;
            // Appending an attribute with a name the node already has replaces the old one, so
            // repeated saves do not pile up duplicates.
            nodeToContainAttribute.Attributes.Append(attribute);
        }
    }
}
