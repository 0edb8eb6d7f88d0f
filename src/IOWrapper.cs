/*
 * Static helpers that read and write whole text files under Unity's persistent data and streaming
 * assets folders, joining paths with a forward slash. A further routine folds typographic
 * punctuation and spaces into plain ASCII.
 */
using UnityEngine;
using System.IO;

public class IOWrapper
{
	public static void WriteFilePersistent(string _data, string _fileName)
	{
		// Writing is skipped silently when no persistent path is set. The read below has no such
		// check, and File.ReadAllText throws if the file is missing, so FileExistsPersistent
		// should be called first.
		if(Application.persistentDataPath.Length > 0) 
		{			
			File.WriteAllText(Application.persistentDataPath + "/" + _fileName, _data);
		}
	}
	
	public static string ReadFilePersistent(string _fileName)
	{
		return(File.ReadAllText(Application.persistentDataPath + "/" + _fileName));
	}
	
	/// <summary>
	/// Each Replace returns a new string and they run in order. For example, "it’s — done…" becomes
	/// "it's - done...", and each ellipsis grows to three characters.
	/// </summary>
	public static string ReplaceCommonlyConfusedCharacters(string _text)
	{
		///////////////////////////////////	
		// single quote variations

		// backtick/grave
		_text = _text.Replace("`","\'");
		// open single quote
		_text = _text.Replace("‘","\'");
		// close single quote
		_text = _text.Replace("’","\'");
		// prime
		_text = _text.Replace("′","\'");
		// right single quote with grave
		_text = _text.Replace("́ ́","\'");
		// right single quote with acute
		_text = _text.Replace("́ ̀","\'");

        ///////////////////////////////////	
        // dash variations
						
		// hyphen
		_text = _text.Replace("‐","-");
		// en dash
		_text = _text.Replace("–","-");
		// em dash
		_text = _text.Replace("—","-");
		// minus
		_text = _text.Replace("−","-");
		// non-breaking hyphen
		_text = _text.Replace("‑","-");
		// hyphen bullet
		_text = _text.Replace("⁃","-");

		///////////////////////////////////	
		// spaces

		_text = _text.Replace(" "," ");

		_text = _text.Replace("\u2003"," ");

		_text = _text.Replace("\u2002"," ");
		
		///////////////////////////////////	
		// other

		// ellipsis
		_text = _text.Replace("…", "...");
		_text = _text.Replace("…", "...");

		return(_text);
	}


	
	public static string ReadFileStreaming(string _fileName)
	{
		return(File.ReadAllText(Application.streamingAssetsPath + "/" + _fileName));
	}

	public static string ReadFileStreamingBase64(string _fileName)
	{
		// The file text is passed to Utils.FromBase64, and that call's result is returned.
		return(Utils.FromBase64(File.ReadAllText(Application.streamingAssetsPath + "/" + _fileName)));
	}
	
	public static bool FileExistsPersistent(string _fileName)
	{
		if(Application.persistentDataPath.Length > 0) 
		{			
			return(File.Exists(Application.persistentDataPath + "/" + _fileName));
		}
		return(false);
	}	

} // class IOWrapper
