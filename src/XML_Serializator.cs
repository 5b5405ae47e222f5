/*
 * Writes the building state to an XML file and reads it back with XmlSerializer. Both methods pass
 * the same extra types, so entries of either subclass in the Buildings list round-trip with their
 * own fields.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;

public class XML_Serializator
{
    public static void SaveXml(XML_BuildingsStateScript state, string datapath)
    {
        var extraTypes = new[] { typeof(XML_BuildingDataScript), typeof(XML_ProduceBuildingData), typeof(XML_BarracksData) };
        var serializer = new XmlSerializer(typeof(XML_BuildingsStateScript), extraTypes);
        using FileStream stream = new FileStream(datapath, FileMode.Create);
        serializer.Serialize(stream, state);
    }

    public static XML_BuildingsStateScript DeXml(string datapath)
    {
        var extraTypes = new[] { typeof(XML_BuildingDataScript), typeof(XML_ProduceBuildingData), typeof(XML_BarracksData) };
        var serializer = new XmlSerializer(typeof(XML_BuildingsStateScript), extraTypes);
        using FileStream stream = new FileStream(datapath, FileMode.Open);
        using XmlReader reader = XmlReader.Create(stream);
        return serializer.Deserialize(reader) as XML_BuildingsStateScript;
    }
}
