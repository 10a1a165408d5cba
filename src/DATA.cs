/*
 * Loads an XML file whose root element is DATA and whose repeated ROW elements become the rows
 * array. It deserializes a temporary DATA object and copies only its rows onto this instance.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[XmlRoot("DATA")]
public class DATA
{
    [XmlElement("ROW")]
    public ROW[] rows;

    public void Load(string file_path)
    {
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(DATA));
        using (Stream stream = File.Open(file_path, FileMode.Open))
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With DTDs prohibited and no resolver, a file that contains a DTD makes the reader
            // throw instead of expanding or fetching anything.
            settings.DtdProcessing = DtdProcessing.Prohibit;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(stream, settings))
            {
                DATA u = (DATA)serializer.Deserialize(reader);
                rows = u.rows;
            }
            stream.Close();
        }
    }

    private void UpdateGraphics()
    {
    }
}
