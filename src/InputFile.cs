/*
 * Reads a whole file into memory in the constructor. If the file cannot be opened, Data stays
 * null, Length reports 0 and GetAsText returns null.
 */
using System.IO;
using System.Text;

public class InputFile
{
	private string fullPath;
	private byte[] data;

	public InputFile(string filePath)
	{
		data = null;
		fullPath = filePath;
		FileStream fileStream = null;
		
		try
		{
			fileStream = File.OpenRead(fullPath);			
		}
		catch(System.Exception)
		{
			return;
		}
		
		// The stream length is cast to int, so the whole file must fit in one array.
		int length = (int)fileStream.Length;
		data = new byte[length];
		if (data != null)
		{
			int numBytesRead = fileStream.Read(data, 0, length);
		}
		fileStream.Close();
	}

	~InputFile()
	{
	}

	//////////////////////////////////////
	
	public string GetAsText()
	{
		if (data == null)
		{
			return null;
		}

		return Encoding.UTF8.GetString(data);
	}
	
	public int Length
	{
		get 
		{ 
			if (data == null)
			{
				return 0;
			}

			return data.Length;
		}
	}

	public byte[] Data
	{
		get 
		{
			return data;
		}
	}
}
