using System;
using UnityEngine;

namespace SME
{
    [Serializable]
    public class MapAttributes
    {
        public string mapName = string.Empty; //The map name
        public Vector2 mapSize = Vector2.one; //The map size


        public MapAttributes()
        {

        }

        //Converts the given image to a string
        public static string ConvertImageToString(Texture2D tex)
        {
            // Encoded as base64 PNG text so the image can live inside an XML element.
            return Convert.ToBase64String(tex.EncodeToPNG());
        }
    }
}
