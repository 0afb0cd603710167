/*
 * Reads HTML-like markup and returns its tags one at a time as HtmlTag objects; LinePiece
 * separately pairs an FNode with a width and height given by the caller. HtmlParser keeps a single
 * cursor, _pos, over _html. ParseNext jumps from '<' to '<', skips comments, and hands each tag to
 * ParseTag, which reads the tag name and then its attributes. Every move is clamped to the end of
 * the string, and IndexOf misses are turned into end of input. Repeated calls therefore resume
 * after the last match until EOF.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class LinePiece
{
	public FNode node;
	public float height = 0;
	public float width = 0;
	public LinePiece(FNode node_, float width_, float height_)
	{
		node = node_;
		width = width_;
		height = height_;
	}
}

public class HtmlTag
{
	public string Name { get; set; }
	public Dictionary<string, string> Attributes { get; set; }
	public bool TrailingSlash { get; set; }
	public bool Closing { get; set; }
	
	/// <summary>
	/// Index of the tag's '&lt;'. endPos is the index just past its '&gt;', so Substring(startPos,
	/// endPos - startPos) gives the whole tag text.
	/// </summary>
	public int startPos { get; set; }
	public int endPos { get; set; }
}

public class HtmlParser
{
	
	#region Constructors
	public HtmlParser(string html)
	{
		Reset(html);
	}
	#endregion Constructors
	
	#region Properties
	public int Pos
	{
		get { return _pos; }
	}
	#endregion Properties
	
	#region Methods
	public void Reset()
	{
		_pos = 0;
	}
	
	public void Reset(string html)
	{
		_html = html;
		_pos = 0;
	}
	
	public bool EOF
	{
		get
		{
			return (_pos >= _html.Length);
		}
	}
	
	/// <summary>
	/// Returns true with the next tag whose name matches (case-insensitive, or any tag for "*").
	/// Returns false with tag null for a null or empty name, or when input runs out.
	/// </summary>
	public bool ParseNext(string name, bool closingTagsToo, out HtmlTag tag)
	{
		tag = null;
		
		if(string.IsNullOrEmpty(name))
		{
			return false;
		}
		
		while(MoveToNextTag())
		{
			Move();
			
			char c = Peek();
			
			//Skipping these
			if(c == '!' && Peek(1) == '-' && Peek(2) == '-')
			{
				// A comment with no closing "-->" makes IndexOf return -1, which NormalizePosition
				// turns into end of input.
				_pos = _html.IndexOf("-->", _pos);
				NormalizePosition();
				Move("-->".Length);
			}
			//Closing tag
			else if(c == '/')
			{
				if(closingTagsToo)
				{
					Move();
					if(ParseTag(name, true, ref tag))
					{
						return true;
					}
				}
				else
				{
					_pos = _html.IndexOf('>', _pos);
					NormalizePosition();
					Move();
				}
			}
			//Opening tag
			else
			{
				if(ParseTag(name, false, ref tag))
				{
					return true;
				}
			}
		}
		
		return false;
	}
	
	protected bool ParseTag(string name, bool closing, ref HtmlTag tag)
	{
		// _pos is already past '<' (and past '/' for closing tags). For "</b>", _pos is 2 at 'b',
		// and tagStart becomes 0.
		int tagStart = _pos - 1;
		if(closing)
		{
			tagStart--;
		}
		
		string tagName = ParseTagName();
		
		bool isDoctypeName = false;
		if(string.Compare(tagName, "!DOCTYPE", true) == 0)
		{
			isDoctypeName = true;
		}
		
		bool isValidTag = false;
		
		// Tags whose names don't match are still read through their attributes, so _pos ends past
		// their '>' and the scan carries on.
		if(name == "*" || string.Compare(tagName, name, true) == 0)
		{
			tag = new HtmlTag();
			tag.Name = tagName;
			tag.Attributes = new Dictionary<string, string>();
			tag.Closing = closing;
			tag.startPos = tagStart;
			isValidTag = true;
		}
		
		//get any attributes
		SkipWhitespace();
		while(EOF == false && Peek() != '>')
		{
			if(Peek() == '/')
			{
				if(isValidTag)
				{
					tag.TrailingSlash = true;
				}
				
				Move();
				SkipWhitespace();
			}
			else
			{
				// In a DOCTYPE, names are read as values, so a quoted identifier stays one piece.
				tagName = !isDoctypeName ? ParseAttributeName() : ParseAttributeValue();
				
				//Skip to next
				SkipWhitespace();
				
				//Default blank value
				string attributeValue = string.Empty;
				if(Peek() == '=')
				{
					Move();
					SkipWhitespace();
					attributeValue = ParseAttributeValue();
					SkipWhitespace();
				}
				
				if(isValidTag)
				{
					// A repeated attribute name keeps only its last value.
					if(tag.Attributes.ContainsKey(tagName))
					{
						tag.Attributes.Remove(tagName);
					}
					
					tag.Attributes.Add(tagName, attributeValue);
				}
			}
		}
		
		// Steps past '>'. If the tag never closed, this stays at the end.
		Move();
		if(isValidTag)
		{
			tag.endPos = _pos;
		}
		return isValidTag;
	}
	
	protected string ParseTagName()
	{
		int start = _pos;
		while((EOF == false) && (char.IsWhiteSpace(Peek()) == false) && (Peek() != '>') && (Peek() != '/'))
		{
			Move();
		}
		
		return _html.Substring(start, _pos - start);
	}
	
	protected string ParseAttributeName()
	{
		int start = _pos;
		while((EOF == false) && (char.IsWhiteSpace(Peek()) == false) && (Peek() != '>') && (Peek() != '='))
		{
			Move();
		}
		
		return _html.Substring(start, _pos - start);
	}
	
	protected string ParseAttributeValue()
	{
		int valueStart, valueEnd;
		char c = Peek();
		if(c == '"' || c == '\'')
		{
			Move();
			valueStart = _pos;
			// A quoted value ends at the matching quote or at a line break, whichever comes first.
			// With neither, it runs to the end of input, and only a real closing quote is
			// consumed.
			_pos = _html.IndexOfAny(new char[]{c, '\r', '\n'}, valueStart);
			NormalizePosition();
			valueEnd = _pos;
			if(Peek() == c)
			{
				Move();
			}
		}
		else
		{
			valueStart = _pos;
			while(EOF == false && (char.IsWhiteSpace(c) == false) && (c != '>'))
			{
				Move();
				c = Peek();
			}
			
			valueEnd = _pos;
		}
		return _html.Substring(valueStart, valueEnd - valueStart);
	}
	#endregion Methods
	
	#region Helpers
	protected bool MoveToNextTag()
	{
		_pos = _html.IndexOf('<', _pos);
		NormalizePosition();
		return (EOF == false);
	}
	
	public char Peek()
	{
		return Peek(0);
	}
	
	public char Peek(int ahead)
	{
		int position = _pos + ahead;
		if(position < _html.Length)
		{
			return _html[position];
		}
		
		// Returning '\0' past the end lets the callers look ahead, as with Peek(2) for comments,
		// without bounds checks.
		return '\0';
	}
	
	protected void Move()
	{
		Move(1);
	}
	
	protected void Move(int ahead)
	{
		_pos = Math.Min(_pos + ahead, _html.Length);
	}
	
	protected void SkipWhitespace()
	{
		while((EOF == false) && char.IsWhiteSpace(Peek()))
		{
			Move();
		}
	}
	
	/// <summary>
	/// Maps IndexOf's -1 result to _html.Length, so EOF becomes true instead of the cursor going
	/// negative.
	/// </summary>
	protected void NormalizePosition()
	{
		if(_pos < 0)
		{
			_pos = _html.Length;
		}
	}
	#endregion Helpers
	
	#region 	Fields
	protected string _html;
	protected int _pos;
	#endregion Fields
}
