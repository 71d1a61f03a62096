using UnityEngine;

namespace SME
{
    /// <summary>
    /// One map: its raw XML text and the attributes read from it by MapManager.
    /// </summary>
    public class Map
    {
        private string xmlData;
        private MapAttributes attributes;

        public Map(string xml)
        {
            xmlData = xml;
        }

        public string GetXMLData()
        {
            return xmlData;
        }

        // Null until the attributes have been set
        public string GetName()
        {
            return attributes != null ? attributes.mapName : null;
        }

        public Vector2 GetMapSize()
        {
            return attributes != null ? attributes.mapSize : Vector2.zero;
        }

        public void SetMapAttributes(MapAttributes mapAttributes)
        {
            attributes = mapAttributes;
        }

        public MapAttributes GetMapAttributes()
        {
            return attributes;
        }
    }
}
