/*
 * Converts textures to byte arrays. EncodeToByte packs a Texture2D's raw data behind a small
 * header, ToTexture2D copies a RenderTexture into a new RGB24 Texture2D, and ToPNG uses
 * ToTexture2D and then PNG-encodes that copy.
 */
using System;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public static class ExtensionsTexture2D
{
	public static byte[] EncodeToByte(this Texture2D texture)
	{
        // The output is three 4-byte ints (the constant 8, the width, the height) followed by the
        // raw data, which is why 12 bytes are added to the capacity below.
        byte[] headers = BitConverter.GetBytes(8);
        byte[] widths = BitConverter.GetBytes(texture.width);
        byte[] heights = BitConverter.GetBytes(texture.height);

        byte[] datas = texture.GetRawTextureData();
        using (MemoryStream stream = new MemoryStream(12 + datas.Length))
        {
            stream.Write(headers, 0, headers.Length);
            stream.Write(widths, 0, widths.Length);
            stream.Write(heights, 0, heights.Length);
            stream.Write(datas, 0, datas.Length);
            return stream.ToArray();
        }
    }
    public static Texture2D ToTexture2D(this RenderTexture texture)
    {
        Texture2D readTexture = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);

        RenderTexture.active = texture;
        readTexture.ReadPixels(new Rect(0, 0, texture.width, texture.height), 0, 0);
        readTexture.Apply();

        return readTexture;
    }
    public static byte[] ToPNG(this RenderTexture texture)
    {
        Texture2D readTexture = texture.ToTexture2D();
        byte[] datas = readTexture.EncodeToPNG();
        // The intermediate Texture2D is destroyed once it is encoded, so each call does not keep
        // an extra texture alive.
        UnityEngine.Object.Destroy(readTexture);
        return datas;
    }
}
