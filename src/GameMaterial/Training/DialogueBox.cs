using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Graphics;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;
using Graphics.Animation;

namespace GameMaterial.Training
{
	/// <summary>
	/// Tutorial text box that runs INITIALIZE → FADEIN → WAIT → FADEOUT → COMPLETED.
	/// CreateNewDialogueBox restarts it at INITIALIZE.
	/// </summary>
	public class DialogueBox : Button
	{
		enum States {INITIALIZE, FADEIN, WAIT, FADEOUT, COMPLETED}
		private States State;
		public AnimatedEntity TextArrow;
		public AnimatedEntity Chat_Btn;
		public FloatingText TextDisplay;
		private string text;
		private int lineCount;
		private int displayPoint;
		private int pix_buffer;
		private int displayIncre = 1;
		private string[] textArray = new string[5];
		private List<string> textList = new List<string>();
		private SpriteFont font;
		public bool completed;
		
		public DialogueBox(SpriteFont _font) : base("DIALOGUE", "Artwork\\Buttons\\Tutorial\\TextBox", Vector2.Zero, 1, 1, .1f)
		{
			pix_buffer = 10;
			// Centres the box on (400, 200). The arrow corner choice below uses the same split
			// point.
			position.X = 400 - (boundingBox.Width / 2);
			position.Y = 200 - (boundingBox.Height / 2);
			boundingBox.X = (int)position.X;
			boundingBox.Y = (int)position.Y;
			
			TextArrow = new AnimatedEntity("Artwork\\Buttons\\Tutorial\\TextArrow", .11f, false);
			TextArrow.origin.X = 0;
			TextArrow.origin.Y = TextArrow.boundingBox.Height / 2;
			
			font = _font;
			TextDisplay = new FloatingText(FloatingText.Alignment.LEFT, boundingBox, font, Color.Black, 0f, .99f);
			
			Chat_Btn = new AnimatedEntity("Artwork\\Buttons\\Tutorial\\ChatFlow", 1, 3, 0, .09f, false);
			Chat_Btn.position.X = position.X + 240;
			Chat_Btn.position.Y = position.Y + 75;
			
			curColor = Color.Transparent; //Start transparant
			Chat_Btn.curColor = Color.Transparent;
			TextArrow.curColor = Color.Transparent;
			TextDisplay.curColor = Color.Transparent;
			completed = false;
		}
		
		public void CreateNewDialogueBox(Vector2 _pointToLocation, string _text)
		{
			position.X = 400 - (boundingBox.Width / 2);
			position.Y = 200 - (boundingBox.Height / 2);
			boundingBox.X = (int)position.X;
			boundingBox.Y = (int)position.Y;
			
			text = null;
			textList.Clear();
			
			State = States.INITIALIZE;
			
			//Determines what corner the point is located to
			//Creates a point that determines the top
			//left or bottom right corners of the dialoge
			//box and uses it to determine what point to 
			//start the arrow
			Point startPos;
			// The arrow starts 20 px inside the box corner that faces the target.
			if(_pointToLocation.X < 400)
				startPos.X = boundingBox.X + 20; //West Corners
			else
				startPos.X = boundingBox.X + boundingBox.Width - 20; //East Corners
			if(_pointToLocation.Y < 200)
				startPos.Y = boundingBox.Y + 20; //North Corners
			else
				startPos.Y = boundingBox.Y + boundingBox.Height - 20; //South Corners
			
			//Creates the desired rotation
			float distance = Vector2.Distance(new Vector2(startPos.X, startPos.Y), new Vector2(_pointToLocation.X, _pointToLocation.Y));
			Vector2 normalizedVector = Vector2.Normalize(new Vector2(_pointToLocation.X - startPos.X, _pointToLocation.Y - startPos.Y));
			TextArrow.position.X = startPos.X;
			TextArrow.position.Y = startPos.Y;
			TextArrow.rotation = (float)Math.Atan2(normalizedVector.Y, normalizedVector.X);
			
			Vector2 change;
			// The box is shifted toward the target by the distance less the arrow width, so the
			// arrow's far end lands on the point. E.g. a distance of 300 with a 100 px arrow moves
			// it 200.
			change.X = normalizedVector.X * (distance - TextArrow.boundingBox.Width); //Moves the whole box, not just the arrow
			change.Y = normalizedVector.Y * (distance - TextArrow.boundingBox.Width);
			
			position.X += change.X;
			position.Y += change.Y;
			
			TextArrow.position.X += change.X;
			TextArrow.position.Y += change.Y;
			
			// Resynced after the move, because AnalyzeText, FormatText and hit-testing read
			// boundingBox.
			boundingBox.X = (int)position.X;
			boundingBox.Y = (int)position.Y;
			
			text = _text;
			
			AnalyzeText();
			Enabled = true;
			completed = false;
		}
		
		public override void Update()
		{
			switch(State)
			{
				case States.INITIALIZE:
				{
					completed = false;
					Visible = true;
					Enabled = true;
					TextArrow.Visible = true;
					TextArrow.Enabled = true;
					DetermineChatFlow();
					TextDisplay.Visible = true;
					TextDisplay.Enabled = true;
					State = States.FADEIN;
					break;
				}
				
				case States.FADEIN:
				{
					// Only the text's fade decides when FADEIN ends. The other parts fade at their
					// own rates.
					this.Transition(35, fullColor);
					TextArrow.Transition(40, TextArrow.fullColor);
					Chat_Btn.Transition(30, Chat_Btn.fullColor);
					if(TextDisplay.Transition(25, TextDisplay.fullColor))
						State = States.WAIT;
					break;
				}
				
				case States.WAIT:
				{
					// A release inside the box is consumed. The upper half pages back and the
					// lower half pages forward.
					if(this.boundingBox.Contains(InputManager.touchLocation) && !InputManager.InputResolved && InputManager.IsReleased)
					{
						InputManager.InputResolved = true;
						if(InputManager.touchLocation.Y < this.boundingBox.Center.Y)
						{
							ShowPreviousText();
						}
						else
						{
							// Paging past the last page starts the fade-out.
							if (!ShowNextText())
							{
								State = States.FADEOUT;
							}
						}
					}
					break;
				}
				
				case States.FADEOUT:
				{
					TextDisplay.Transition(35, Color.Transparent);
					Chat_Btn.Transition(40, Color.Transparent);
					TextArrow.Transition(35, Color.Transparent);
					// Only the box's own fade decides when FADEOUT ends.
					if(this.Transition(25, Color.Transparent))
						State = States.COMPLETED;
					break;
				}
				
				case States.COMPLETED:
				{					
					completed = true;
					Visible = false;
					Enabled = false;
					TextArrow.Visible = false;
					TextArrow.Enabled = false;
					Chat_Btn.Visible = false;
					Chat_Btn.Enabled = false;
					TextDisplay.Visible = false;
					TextDisplay.Enabled = false;
					break;
				}
				
				default:
					break;
			}
			base.Update();
		}
		
		private void AnalyzeText()
		{
			// The usable width leaves three buffers and the usable height leaves two.
			int newWidth = boundingBox.Width - (pix_buffer * 3);
			int newHeight = boundingBox.Height - (pix_buffer * 2);
			displayPoint = 0;
			
			float yHeight = font.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ").Y;
			// Lines per page, e.g. 100 px usable height over 25 px line height gives 4.
			displayIncre = (int)(newHeight / yHeight);
			
			int testLine = 0;
			lineCount = 0;
			
			textList.Add(string.Empty); //Makes sure there is at least one line to display to in the text list
			
			// Consumes text one space-separated word at a time until it is empty.
			while(text.Contains(' ') || text != "") //Continue until everything is done
			{
				testLine = text.IndexOf(' '); //Look at the first set of text
				if(!text.Contains(' ')) //Make sure to take the last set of text
					testLine = text.Length;
				
				if(text.Substring(0, testLine) == "NEWBOX") //If the first set is newbox
				{
					text = text.Remove(0, testLine); //Clean it up
					text = text.TrimStart(' ');
					for(int i = lineCount % displayIncre; i < displayIncre; i++) //Create the remainder of the requested size
					{
						textList.Add("");
						lineCount += 1;
					}
					continue; //Go onto the next step of the list
				}
				
				// Wraps when adding the word would exceed the usable width.
				if(font.MeasureString(textList[lineCount] + text.Substring(0,testLine)).X > newWidth) //If the width of the dialeog box is larger then specified
				{
					textList.Add(string.Empty); //Move to next line
					// The new line is the last on its page, so it wraps 2 × pix_buffer narrower,
					// e.g. 20 px less.
					if((lineCount + 2) % displayIncre == 0) //If the first set was positioned at the end of the line
						newWidth -= (pix_buffer * 2); //Cut off pixelbuffer * 2
					else
						newWidth = boundingBox.Width - (pix_buffer * 3);
					// FormatText joins lines with no separator, so every line except a page's
					// first needs its own leading '\n'.
					if((lineCount + 1) % displayIncre != 0) //If it isn't at the beginning of the line
						textList[lineCount + 1] += '\n'; //Add a new line
					
					textList[++lineCount] += text.Substring(0,testLine); //Now add the text
					text = text.Remove(0,testLine); //Take the text our of the working list
					text = text.TrimStart(' '); //Clean it up
					
				}
				else
				{
					textList[lineCount] += " " + text.Substring(0,testLine);
					text = text.Remove(0,testLine);
					text = text.TrimStart(' ');
				}
			}
			
			FormatText();
			Chat_Btn.position.X = position.X + 240;
			Chat_Btn.position.Y = position.Y + 75;
		}
		
		public bool ShowNextText()
		{
			// Pages move by displayIncre lines. Overrunning steps back and returns false.
			displayPoint += displayIncre;
			
			if(displayPoint >= textList.Count)
			{
				displayPoint -= displayIncre;
				return false;
			}
			
			FormatText();
			return true;
		}
			
		
		public void ShowPreviousText()
		{
			displayPoint -= displayIncre;
			
			if(displayPoint < 0)
				displayPoint = 0;
			
			FormatText();
		}
		
		private void FormatText()
		{
			text = "";
			// A page is displayIncre lines from displayPoint. The bounds check stops at the list
			// end.
			for(int i = displayPoint; i < displayPoint + displayIncre; i++)
			{
				if(i >= textList.Count || i < 0)
					break;
				text += textList[i];
			}
			
			TextDisplay.Text = text;
			
			TextDisplay.position.X = position.X + pix_buffer;
			
			float size = font.MeasureString("ABCDEFGHIJKLMNOPQRSTUVWXYZ").Y;
			// A short last page is centred by its real line count, e.g. 2 lines of 20 px give 40
			// px.
			if(displayPoint + displayIncre <= textList.Count)
				size = size * displayIncre;
			else
				size = size * (textList.Count - displayPoint);
			
			TextDisplay.position.Y = position.Y + ((boundingBox.Height / 2) - (size/2));
			
			DetermineChatFlow();
		}
		
		/// <summary>
		/// Hidden when everything fits on one page. Otherwise frame 0 is the last page, 2 is a
		/// middle page and 1 is the first page.
		/// </summary>
		private void DetermineChatFlow()
		{
			if(displayIncre >= textList.Count)
			{
				Chat_Btn.Visible = false;
				return;
			}
			if(displayPoint > 0 && (displayPoint + displayIncre) < textList.Count)
			{
				Chat_Btn.Visible = true;
				Chat_Btn.currentFrame = 2;
				return;
			}
			else if((displayPoint + displayIncre) >= textList.Count)
			{
				Chat_Btn.Visible = true;
				Chat_Btn.currentFrame = 0;
				return;
			}
			
			Chat_Btn.Visible = true;
			Chat_Btn.currentFrame = 1;
		}
	}
}
