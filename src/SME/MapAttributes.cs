using System;
using UnityEngine;

namespace SME
{
    [Serializable]
    public class MapAttributes
    {
        public string mapName = string.Empty; //The map name
        public Vector2 mapSize = Vector2.one; //The map size
        public string mapAuthor = string.Empty; //The map author
        public string mapDescription = string.Empty; //The map description
        public Texture2D mapPreviewImage; //The map preview image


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
