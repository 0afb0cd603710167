/*
 * Breaks a label's text into lines no wider than maxLineWidth by measuring. Each candidate line is
 * put into _text and rendered with CreateTextQuads, and its textRect width is then read.
 * _unwrappedText keeps the caller's text. The wrapped result is written back to _text, and a
 * rewrap runs on every maxLineWidth or text change.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FLabelWrap : FLabel
{
	
	float _maxLineWidth = 1000.0f;
	string _unwrappedText;
	
	public FLabelWrap(string fontName, string text, float maxLineWidth) : base(fontName, text)
	{
		// Must be set before maxLineWidth, because that setter calls WrapText, which reads
		// _unwrappedText.
		_unwrappedText = text;
		this.maxLineWidth = maxLineWidth;
	}
	
	public FLabelWrap(string fontName, string text, float maxLineWidth, FTextParams textParams) : base (fontName, text, textParams)
	{
		_unwrappedText = text;
		this.maxLineWidth = maxLineWidth;
	}
	
	public float maxLineWidth
	{
		get{ return _maxLineWidth;}
		set
		{
			_maxLineWidth = value;
			WrapText();
		}
	}

	public string text
	{
		get{ return _text; }
		set
		{
			if(_text != value)
			{
				_text = value;			
				_unwrappedText = value;
				_doesTextNeedUpdate = true;
				CreateTextQuads();
				WrapText();
			}
		}
	}
		
	private void WrapText()
	{
		List<string> lines = new List<string>();
		
		string textToWrap = _unwrappedText;
		var linesOnNewlineChar = textToWrap.Split ('\n');
		
		foreach(var lineOnNewlineChar in linesOnNewlineChar)
		{
			var wrappedLine = string.Empty;
			
			var lineWords = lineOnNewlineChar.Split (' ');
			
			foreach(var lineWord in lineWords)
			{
				// Greedy wrap: a word stays on the line unless the line would become too wide.
				// With a limit of 100, if "aa bb" measures 90 and "aa bb cc" measures 130, the
				// lines become "aa bb" and "cc". A lone over-wide word stays on a line of its own.
				_text = wrappedLine == string.Empty ? lineWord : wrappedLine + " " + lineWord;
				_doesTextNeedUpdate = true;
				CreateTextQuads();
				
				if(textRect.width > _maxLineWidth && wrappedLine != string.Empty)
				{
					lines.Add(wrappedLine);
					wrappedLine = lineWord;
				}
				else
				{
					if(wrappedLine != string.Empty)
					{
						wrappedLine += " ";
					}
					wrappedLine += lineWord;
				}
			}
			lines.Add(wrappedLine);
		}
		
		
		_text = string.Join("\n", lines.ToArray());
		_doesTextNeedUpdate = true;
		CreateTextQuads();
	}
	
}
