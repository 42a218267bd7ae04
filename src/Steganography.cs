using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public class Steganography : MonoBehaviour 
{
	/// <summary>
	/// The first 32 pixels hold the message length in bits, and after them one bit per pixel in
	/// blue: 1.0 for a set bit, 0.99 otherwise. The image needs 32 + 8×chars pixels, or the
	/// indexing throws.
	/// </summary>
	public static Texture2D Encode(Texture2D image, string message)
	{
		Texture2D encodedImage = new Texture2D(image.width, image.height);
        // Characters outside ASCII are encoded as '?'.
        Encoding encoding = Encoding.ASCII;
		byte[] messageBytes = encoding.GetBytes(message);
		BitArray messageBits = new BitArray(messageBytes);

		int messageLength = messageBits.Length;

		BitArray messageLengthBits = new BitArray(BitConverter.GetBytes(messageLength));

		BitArray data = new BitArray(messageLengthBits.Length + messageLength);

		int position = 0;
		for(int i=0; i<messageLengthBits.Length; i++)	
		{
			data[i] = messageLengthBits[i];
			position++;
		}
		
		for(int i=0; i<messageBits.Length; i++)
		{
			data[position] = messageBits[i];
			position++;
		}

		Color[] pixels = image.GetPixels();
		for(int i=0; i<data.Length; i++)
		{
			if(data[i])
			{
				pixels[i].b = 1.0f;
			} 
			else
			{
				pixels[i].b = 0.99f;
			}
		}

		encodedImage.SetPixels(pixels);
		encodedImage.Apply();
		return encodedImage;
	}

    public static byte[] StringToAscii(string s)
    {
        byte[] retval = new byte[s.Length];
        for (int ix = 0; ix < s.Length; ++ix)
        {
            char ch = s[ix];
            if (ch <= 0x7f) retval[ix] = (byte)ch;
            else retval[ix] = (byte)'?';
        }
        return retval;
    }

	public static string Decode(Texture2D image)
	{
		// The 32 data bits required for the length of the hidden message are always placed in the same location.
		// We must get the length of the message first.
		Color[] pixels = image.GetPixels();
		if (pixels.Length < 32)
		{
			throw new ArgumentException("Image is too small to contain a message length");
		}
		BitArray messageLengthBits = new BitArray(32); //This is set to 32 because that is the default int size. (32 bits)
		for(int i=0; i<32; i++)
		{
			// Exact float compare relies on the texture keeping 1.0 and 0.99 apart; lossy formats
			// would corrupt the bits.
			if(pixels[i].b == 1.0f)
			{
				messageLengthBits[i] = true;
			} 
			else
			{
				messageLengthBits[i] = false;
			}
		}
		int messageLength = BitConverter.ToInt32(ToByteArray(messageLengthBits), 0);
		// The length must be a whole number of bytes and fit in the remaining pixels.
		if (messageLength < 0 || messageLength > pixels.Length - 32 || messageLength % 8 != 0)
		{
			throw new ArgumentException("Message length stored in image is out of range");
		}
		
		//Next we need to extract all of the encoded message bits. These are encoded on the blue channel
		//of the image beginning at the 33rd pixel, since the previous 32 pixels contain the length
		//of the message.
		BitArray messageBits = new BitArray(messageLength);
		for(int i=32; i<(messageLength+32); i++)
		{
			if(pixels[i].b == 1.0f)
			{
				messageBits[i - 32] = true;
			} 
			else
			{
				messageBits[i - 32] = false;
			}
		}
		
		//Once we've extracted every encoded bit from the image we need to convert it back into a string
		byte[] messageBytes = ToByteArray(messageBits);
        return System.Text.Encoding.ASCII.GetString(messageBytes);
	}

    public static string AsciiToString(byte[] bytes)
    {
        StringBuilder sb = new StringBuilder(bytes.Length);

        foreach (byte b in bytes)
        {
            sb.Append(b > 127 ? '?' : (char)b);
        }

        return sb.ToString();
    }
	
	//Helper method for converting a BitArray back into an array of bytes
	public static byte[] ToByteArray(BitArray bits)
	{
		// Integer division drops trailing bits that do not fill a whole byte.
		byte[] ret = new byte[bits.Length / 8];
		bits.CopyTo(ret, 0);
		return ret;
	}
}
