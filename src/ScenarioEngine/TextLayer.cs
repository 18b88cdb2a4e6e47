/*
 * Lays out lists of Character objects as wrapped lines within maxWidth and applies the line-start
 * and line-end prohibited sets from Setting.text. TextLayer holds the current block of Line
 * objects; each Line tracks its pen position and tallest character and places characters as they
 * are added. For each character, AppendLeft adds it, wraps, lets it hang past the width or moves
 * trailing characters to a new line, and then parents all characters to the layer. Changing the
 * base moves the current lines into unControlledLines, so the next line starts at the new base
 * instead of below the last one.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace ScenarioEngine
{
	public class TextLayer : Layer 
	{
		public const string LINE_BREAK = "\n";

		public int maxWidth  {get; protected set;}
		public int maxHeight {get; protected set;}
		private int currentLineNumber;
		public float baseX   {get; private set;}
		public float baseY   {get; private set;}
		/// <summary>
		/// Pen position on the current line, relative to the layer; it reads zero before any line
		/// exists.
		/// </summary>
		public float nextX { 
			get {
				if (this.lines.Count == 0) {
					return 0f;
				}
				return this.lines[this.currentLineNumber].nextX;
			}
		}
		public float nextY {
			get {
				if (this.lines.Count == 0) {
					return 0f;
				}
				return this.lines[this.currentLineNumber].baseY;
			}
		}

		public bool IsDisableOutLine  {get; set;}
		public bool isAutoLineBreak {get; set;}
		
		public List<Character> characters {get; private set;}
		
		// unControlledLines

		private List<List<Line>> unControlledLines = new List<List<Line>>();
		private List<Line> lines = new List<Line>();

		protected virtual void Awake()
		{
			this.isAutoLineBreak = true;
			this.baseX   	     = 0;
			this.baseY 			 = 0;
			this.maxWidth		 = 0;
			this.maxHeight		 = 0;
			this.characters = new List<Character>();
		}

		public virtual void Initialize(int width, int height) 
		{
			this.maxWidth  = width;
			this.maxHeight = height;
		}

		public void SetBase(float x, float y)
		{
			this.SetBaseX(x);
			this.SetBaseY(y);
		}
		
		public void SetBaseX(float x)
		{
			this.baseX = x;
			this.PushToUnControlledLines();
		}

		public void SetBaseY(float y)
		{
			this.baseY = y;
			this.PushToUnControlledLines();
		}

		public void SetAbsoluteBase(float x, float y) 
		{
			this.SetAbsoluteBaseX(x);
			this.SetAbsoluteBaseY(y);
		}

		public void SetAbsoluteBaseX(float x)
		{
			// Converts to the layer's space by subtracting this layer's x; SetBaseX then sets the
			// current lines aside.
			this.SetBaseX(x - this.x);
		}

		public void SetAbsoluteBaseY(float y)
		{
			this.SetBaseY(y - this.y);
		}

		/// <summary>
		/// Unlike SetBaseX and SetBaseY, this does not set the current lines aside, so new lines
		/// keep stacking under the existing ones.
		/// </summary>
		public void ResetBase()
		{
			this.baseX = 0;
			this.baseY = 0;
		}
		
		public void AppendLeft(List<Character> characters) 
		{
			TextLayer.ApplyTextOutline(characters);
			var n = characters.Count;

			for(int i=0; i<n; i++){

				Character c = characters[i];

				// Each character takes the layer's depth when appended; later SetDepth calls
				// renumber it through the child widget search.
				c.depth = this.depth;

				if(this.lines.Count == 0) {
					this.AddLine();
				}

				Line line = this.lines[this.currentLineNumber];

				// A line break only opens a new line and is not placed on any Line, but it is
				// still parented and recorded at the end.
				if (c.Equals(LINE_BREAK)) {
					this.AddLine();

				} else if(line.IsOver(c) && IsNotPermittedAtStartCharacter(c)) {
					// 改行禁止文字: 行の上限に到達した瞬間であって、行頭禁止文字の場合
					if (line.numOfHanging == 0) {
						// The first such character may hang past the width; AddLast counts it in
						// numOfHanging because it overflows.
						line.AddLast(c);
					} else {
						// 改行禁止文字を追加できない場合は前の文字を行末から追い出して禁則処理する
						Line newLine = this.AddLine();
						// Characters move from the end of the line to the front of the new line
						// until an unrestricted one has moved. For a line ending in X then P,
						// where P is restricted and X is not, both P and X move before the new
						// character.
						while(!line.IsEmpty) {
							Character lastCharacter = line.PopLast();
							newLine.AddFirst(lastCharacter);
							if(!IsNotPermittedAtStartOrEndCharacter(lastCharacter)) break;
						}
						line = newLine;
						line.AddLast(c);
					}
				} else if(line.becomeFull(c) && IsNotPermittedAtEndCharacter(c)) {
					// 改行禁止文字: ギリギリで行の上限に到達しない場合で、行末禁止文字の場合
					Character nextChara = i == characters.Count - 1 ? null : characters[i + 1];
					// becomeFull means c still fits but a second character as wide would not. If
					// the next character cannot start a line, c stays so the two are not split by
					// the wrap.
					if (nextChara != null && IsNotPermittedAtStartCharacter(nextChara)) {
						line.AddLast(c);
					} else {
						Line newLine = this.AddLine();
						// Otherwise the trailing run of end-prohibited characters moves to the new
						// line together with c, so none of them ends the line.
						while(!line.IsEmpty) {
							Character lastCharacter = line.Last();
							if (IsNotPermittedAtEndCharacter(lastCharacter)) {
								lastCharacter = line.PopLast();
								newLine.AddFirst(lastCharacter);
							}
							else break;
						}
						line = newLine;
						line.AddLast(c);
					}
				} else {
					// それ以外の場合は普通に処理する
					if(line.IsOver(c)) {
						// Ordinary characters wrap as soon as they would pass the width.
						line = this.AddLine();
					}
					line.AddLast(c);
				}
			}
			
			// Parenting happens after layout, so Line has already positioned every character.
			foreach(Character c in characters) {
				this.AddChild(c);
				this.characters.Add(c);
			}
		}

		public void NextLine() 
		{
			// Skips the break when the current line is empty, so repeated calls add no blank
			// lines; ForceNextLine always adds one.
			if(this.nextX > 0) {
				this.ForceNextLine();
			}
		}

		public void ForceNextLine() 
		{
			this.AddLine();
		}

		public virtual void Clear() 
		{
			// Releases every character, drops all lines including the set-aside blocks and resets
			// the current line; the base is kept.
			this.ReleaseAllCharacters();
			this.characters.Clear();
			this.unControlledLines.Clear();
			this.lines.Clear();
			this.currentLineNumber = 0;
		}

		public Rect CalculateRect(List<Character> characters)
		{
			// Layout runs on a clone attached under the root layer, so this layer's lines and
			// character list stay unchanged.
			var copy = UnityEngine.Object.Instantiate (this);
			LayerManager.GetRootLayer ().AddChild (copy);

			copy.Initialize (this.maxWidth, this.maxHeight);
			copy.Clear ();
			copy.AppendLeft (characters);
			var width = 0.0F;
			var height = 0.0F;
			// Width is the furthest right edge. Height is the lowest bottom edge, which is zero or
			// negative because lines stack downward: a character at y -30 with cellHeight 20 gives
			// -50.
			foreach (Character character in copy.characters) {
				if (width < character.x + character.cellWidth) {
					width = character.x + character.cellWidth;
				}
				if (height > character.y - character.cellHeight) {
					height = character.y - character.cellHeight;
				}
			}

			copy.Clear ();

			Layer.Destroy (copy);

			return new Rect(0, 0, width, height);
		}

		public static void ApplyTextOutline(List<Character> characters)
		{
			foreach (var c in characters) 
			{
				// Reads the global outline setting once per character, so every character in the
				// list gets the same style.
				if (StateController.istextOutline)
				{
					c.uiLabel.effectStyle = UILabel.Effect.Outline8;
					c.uiLabel.effectDistance = new Vector2(1.5F, 1.5F);
					c.uiLabel.effectColor = StateController.textOutlineColor;
				}
				else
				{
					c.uiLabel.effectStyle = UILabel.Effect.None;
				}
			}
		}


		// private

		private void PushToUnControlledLines()
		{
			// Nothing is pushed when there are no lines, so setting the base twice in a row leaves
			// a single block.
			if (this.lines.Count == 0) {
				return;
			}
			// The list itself is stored and a fresh one started, so the next AddLine sees no
			// previous line and starts at the new baseY.
			this.unControlledLines.Add(this.lines);
			this.lines = new List<Line>();
		}

		private void ReleaseAllCharacters()
		{
			if (this.characters == null) {
				return;
			}
			foreach (var character in this.characters) {
				character.Release();
			}
		}
		
		private Line AddLine() 
		{
			var baseY = this.baseY;
			if(this.lines.Count > 0) {
				baseY = this.lines[this.lines.Count - 1].baseY;
				
				var stopped = false;
				for(var i=this.lines.Count - 1; i>=0; i--) {
					var line = this.lines[i];
					if(line.IsEmpty) {
						continue;
					}
					baseY -= line.height;
					stopped = true;
					break;
				}
				if(!stopped) {
					baseY -= Setting.text.cellHeight;
				}
			}
			var l = new Line(this.maxWidth, this.baseX, baseY);
			this.lines.Add(l);
			this.currentLineNumber = this.lines.Count - 1;
			return l;
		}
		
		// 行頭禁則処理

		private static bool IsPermittedAtStartCharacter(Character c) 
		{
			return !IsNotPermittedAtStartCharacter(c);
		}

		private static bool IsPermittedAtEndCharacter(Character c) 
		{
			return !IsNotPermittedAtEndCharacter(c);
		}

		private static bool IsPermittedAtStartAndEndCharacter(Character c) 
		{
			return IsNotPermittedAtStartOrEndCharacter(c);
		}
		
		private static bool IsNotPermittedAtStartCharacter(Character c) 
		{
			return Setting.text.notPermittedAtStartCharacters.Contains(c.chara);
		}

		private static bool IsNotPermittedAtEndCharacter(Character c) 
		{
			return Setting.text.notPermittedAtEndCharacters.Contains(c.chara);
		}

		private static bool IsNotPermittedAtStartOrEndCharacter(Character c) 
		{
			return IsNotPermittedAtStartCharacter(c) || IsNotPermittedAtEndCharacter(c);
		}
	}
	
	/// <summary>
	/// One laid-out row: nextX grows from baseX by each character's cellWidth, height tracks the
	/// tallest character, and characters added past width count as hanging.
	/// </summary>
	internal class Line 
	{
		private int width;

		public Line(int width, float baseX, float baseY)
		{
			this.width     = width;
			this.baseX     = baseX;
			this.baseY     = baseY;
			this.characters = new LinkedList<Character>();
		}
	
		public  float baseX {get; private set;}
		public  float baseY {get; private set;}
		public  float nextX {get; private set;}
		public  float height {get; private set;}

		/// <summary>
		/// 行末のぶら下がりの数
		/// </summary>
		public int numOfHanging {get; private set;}	

		public  LinkedList<Character> characters {get; private set;}
		
		public void AddLast(Character c)
		{
			if (c == null) return;
			
			if(this.IsOver(c)) {
				this.numOfHanging++;
			}
			this.characters.AddLast(c);
			// Places the character at baseX plus the current pen offset, on the line's baseY.
			c.vec2      = new Vector2(this.baseX + this.nextX, this.baseY);
            c.initBaseX = this.baseX + this.nextX;
            c.initBaseY = this.baseY;
			this.nextX += c.cellWidth;
			this.UpdateHeight(c);
		}

		public void AddFirst(Character c)
		{
			if (c == null) return;
			
			if(this.IsOver(c)) {
				this.numOfHanging++;
			}
			
			// Existing characters shift right by the new character's width, and their initBaseX
			// follows so it stays equal to x.
			foreach(var character in this.characters) {
				character.x += c.cellWidth;
                character.initBaseX = character.x;
			}
			
			this.characters.AddFirst(c);
			c.vec2      = new Vector2(this.baseX, this.baseY);
            c.initBaseX = this.baseX;
            c.initBaseY = this.baseY;
			this.nextX += c.cellWidth;
			this.UpdateHeight(c);
		}

		public Character PopFirst()
		{
			if (this.IsEmpty) return null;
			
			var c = this.characters.First.Value;
			this.characters.RemoveFirst();
			
			// Any pop lowers the hanging count while it is above zero, whether or not the removed
			// character was hanging.
			if(this.numOfHanging > 0) {
				this.numOfHanging--;
			}
			
			foreach(var character in this.characters) {
				character.x -= c.cellWidth;
			}
			this.nextX -= c.cellWidth;
			
			return c;
		}

		public Character PopLast()
		{
			if (this.IsEmpty) return null;
			
			var c = this.Last();
			this.characters.RemoveLast();
			
			if(this.numOfHanging > 0) {
				this.numOfHanging--;
			}
			// Only the pen moves back; the remaining characters keep their positions.
			this.nextX -= c.cellWidth;

			return c;
		}

		public bool IsOver(Character c) 
		{
			if (c == null) return false;
			// The test is strictly greater than width, so a character ending exactly at width
			// still fits.
			return this.nextX + c.cellWidth > this.width;
		}

		public bool IsFull 
		{
			get {
				return this.characters.Count == 0 ? false : this.IsOver(this.characters.Last.Value);
			}
		}

        public bool becomeFull(Character c)
        {
            if (c == null) return false;
            // True when c fits but a second character as wide would not. With width 100, nextX 70
            // and cellWidth 20, 90 fits and 110 exceeds, so it is true; with nextX 50 it is false.
            return (this.nextX + c.cellWidth <= this.width) && (this.width < this.nextX + (c.cellWidth * 2f));
        } 

		public Character Last()
		{
			if (this.IsEmpty) return null;	
			return this.characters.Last.Value;
		}

		public bool IsEmpty 
		{
			get {
				return this.characters.Count == 0;
			}	
		}

		private void UpdateHeight(Character c)
		{
			// Height only grows; popping characters never lowers it.
			if(this.height <= c.cellHeight) {
				this.height = c.cellHeight;
			}
		}
	}
}
