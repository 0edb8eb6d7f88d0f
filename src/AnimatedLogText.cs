/*
 * Types text into a TextMeshPro label one character at a time, as a scrolling log window. OnEnable
 * picks the Russian text when that language is active, splits the text into lines and sets the
 * window. Each time typeTimer fires, Update takes characters from the line at endLine. At the end
 * of that line, NewLine scrolls the window down by one line. renderedText holds the finished lines
 * from startLine up to endLine, plus the typed part of the current line.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

public class AnimatedLogText : MonoBehaviour {
	
	public string inputText;
	public string inputTextRu;
    public string newLineChar;
	public int inputLineCount = 5;
	public float inputTypeSpeed = 0.1f;
	public bool appendTimeDate;
    public bool loopAtEnd = true;
	
	private List<string> textLines = new List<string>();
	private TextMeshProUGUI textObject;	
	private Timer typeTimer = Timer.NewTimer();
	
	private string renderedText = string.Empty;
	private int startLine = 0;
	private int endLine = 0;
	private int curLineChar = 0;
	
	void Awake() {
		textObject = GetComponent<TextMeshProUGUI>();
	}
    	
	void OnEnable() {

		if(inputTextRu != null && Language.Instance.GetLanguageType() == LanguageType.Russian && inputTextRu.Length > 0) {
            inputText = inputTextRu;
        }
        
        textLines.Clear();
        GenerateLines();

        // The clamp changes inputLineCount for good. With no lines it becomes 0 and endLine is -1,
        // so nothing is rendered and Update returns at once.
        if(inputLineCount > textLines.Count) {
            inputLineCount = textLines.Count;
        }
		
		curLineChar = 0;
		startLine = 0;
		endLine = inputLineCount - 1;
		
		typeTimer.Reset(inputTypeSpeed);
		
		GenerateRenderText();
	}
	
	void GenerateLines(){
		string tmpLine = string.Empty;
		
		for(int c = 0; c <= inputText.Length; c++) {
			// Splits on '\n' or the first character of newLineChar, so newLineChar must not be
			// empty; the end of the text closes the last line.
			if(c == inputText.Length || inputText[c] == '\n' || inputText[c] == newLineChar[0]) {
				// Empty segments, such as two separators in a row, are dropped, so every stored
				// line has text and ends in '\n'.
				if(tmpLine.Length > 0) {
					tmpLine += '\n';

                    if(appendTimeDate) {
                        textLines.Add(Utils.GetSystemTimeHMS(true, true, false) + " " + tmpLine);
                    }else{
						textLines.Add(tmpLine);
					}
				}

				tmpLine = string.Empty;
			}else{
				tmpLine+= inputText[c];
			}
		}
	}

	void GenerateRenderText() {
		renderedText = string.Empty;

		// Stops before endLine, the line being typed, which is appended as it is typed.
		for(int c = startLine; c < endLine; c++) {
			renderedText += textLines[c];
		}
	}

	bool CanGetNextChar() {
		if(textLines.Count == 0) {
            return false;
        }

		if(endLine >= textLines.Count - 1) {
            return false;
        }

		// Typing stops once endLine reaches the last stored line. On the second-to-last line, it
		// also stops once curLineChar is within two of that line's length.
		if(endLine == textLines.Count - 2 && curLineChar >= textLines[endLine].Length - 2) {
            return false;
        }

		return true;	
	}

	string GetNextChars(int _count) {

		if(_count == 0){
			_count = 1;
		}

		string renderChars = string.Empty;
		
		// Index Length - 1 holds the line's own '\n', so reaching it returns a lone "\n" that
		// tells Update the line is finished.
		if(curLineChar == textLines[endLine].Length - 1) {
			renderChars += "\n";
			return renderChars;
		}
		
		for(int c = 0; c < _count; c++) {
			
			if(curLineChar == textLines[endLine].Length - 1) {
				renderChars += "\n";	
				return renderChars;
			}

			renderChars += textLines[endLine][curLineChar];

			curLineChar ++;
		}
		
		return renderChars;
	}
	
	void AppendNewChars(string _newChars) {
		renderedText += _newChars;
	}
	
	void NewLine() {
		curLineChar = 0;
		startLine++;
		endLine++;

        if(CanGetNextChar()) {
            GenerateRenderText();
        }
	}

	void Update() {

        if(!CanGetNextChar()) {
            if(loopAtEnd && textLines.Count > 0) {
                // GenerateLines appends without clearing, so looping adds a fresh copy of the text
                // after the stored lines and typing carries on into it.
                GenerateLines();
            }else{
                return;
            }
        }

        if(typeTimer.Fired()) {
            typeTimer.Reset(inputTypeSpeed);
            
            string nextChars = GetNextChars((int)typeTimer.GetOverflowTimes());

			// When a chunk ends in '\n', NewLine rebuilds renderedText from the stored lines, so
			// the finished line shows whole.
			if(nextChars.Length > 0 && nextChars[nextChars.Length - 1] != '\n') {
				AppendNewChars(nextChars);
			}else{
				NewLine();
			}

            textObject.SetText(renderedText);
		}
	}

	void OnDestroy() {
		Timer.ReleaseTimer(typeTimer);
	}
}
