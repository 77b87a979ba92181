/*
 * Runs the scripted tutorial as a state machine: each State is one lesson, and
 * dialogueBoxEncounter counts the steps inside it. Nearly every step waits for
 * dialogueBox.completed, which CreateNewDialogueBox resets to false, so a new message holds back
 * the next step until the player has paged through it and it has faded out. Steps also poll game
 * state (towers, walls, kills, wave, open menu) to judge the player's actions, move the guide and
 * toggle the loaded level's flags. isPaused, wasFailed and wasSkipped are only set here, for other
 * code to read.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics;
using Graphics.Animation;
using Graphics.Display;
using Graphics.Display.Buttons;
using Graphics.InputManager;

using GameMaterial.Miscellaneous;
using GameMaterial.LevelLoader;
using GameMaterial.Menu;

using Doodle_Defense;
using Doodle_Defense.GameMaterial.Training;

namespace GameMaterial.Training
{
	public class Tutorial
	{
		/// <summary>
		/// Lessons in the order Update moves through them. EXIT is the last one and does nothing.
		/// </summary>
		public enum States {INITIALIZE, CREATEFIRSTTOWER, CREATEWALL, WALLUPGRADE, NORMALUPGRADE, WAIT, EXIT}
		public bool isPaused;
		public bool isTutActive;
		public bool wasFailed;
		public bool wasSkipped;
		
		private DialogueBox dialogueBox;
		private Guide guide;
		/// <summary>
		/// Step counter within the current State. -1 marks a failed placement: no step matches it,
		/// so the script stops advancing, and wasFailed is raised once the failure message has
		/// closed.
		/// </summary>
		private int dialogueBoxEncounter;
		
		private Button skipButton;
		
		/// <summary>
		/// Starts at INITIALIZE because that is the enum's first member and so the field's default
		/// value, which is why the empty constructor needs no setup.
		/// </summary>
		private States State;
		
		public Tutorial()
		{}
		
		/// <summary>
		/// Creates the dialogue box, guide and skip button and adds them to GameController's add
		/// queues. The box's arrow and chat button are queued as separate content, and its text
		/// goes in the string queue. Update dereferences all three objects, so this must run before
		/// the first Update.
		/// </summary>
		public void LoadTutorialContent()
		{
			//DialogueBox will display text and information at key points in the tutorial
			dialogueBox = new DialogueBox(Game1.font_Sketch);
			GameController.QueueAdditionalContent.Add(dialogueBox);
			GameController.QueueAdditionalContent.Add(dialogueBox.TextArrow);
			GameController.QueueAdditionalContent.Add(dialogueBox.Chat_Btn);
			GameController.QueueAdditionalStrings.Add(dialogueBox.TextDisplay);
			dialogueBox.Visible = false;
			
			//Guide will point to important buttons in the tutorial
			guide = new Guide(.01f);
			GameController.QueueAdditionalContent.Add(guide);
			
			skipButton = new Button("SKIP", "Artwork\\Buttons\\InGame\\SkipTutorial", new Vector2(500, 1), 1, 2, 0);
			GameController.QueueAdditionalContent.Add(skipButton);
		}
		
		public void UnloadTutorialContent()
		{
			// One null check covers the guide and skip button too, since LoadTutorialContent
			// creates all three together.
			if(dialogueBox != null)
			{
				dialogueBox.TextDisplay.Text = "";
				GameController.QueueRemoveContent.Add(dialogueBox);
				GameController.QueueRemoveContent.Add(dialogueBox.TextArrow);
				GameController.QueueRemoveContent.Add(dialogueBox.Chat_Btn);
				GameController.QueueRemoveStrings.Add(dialogueBox.TextDisplay);
				
				GameController.QueueRemoveContent.Add(guide);
				GameController.QueueRemoveContent.Add(skipButton);
			}
		}
		
		public void Update()
		{
			switch(State)
			{
				case States.INITIALIZE:
				{
					isPaused = false;
					isTutActive = true;
					wasFailed = false;
					wasSkipped = false;
					dialogueBoxEncounter = 0;
					State = States.CREATEFIRSTTOWER;
					// In the message text, NEWBOX is a page break: DialogueBox pads the current
					// page with empty lines so the following words start a fresh page. The point
					// is where the box's arrow should end. The box is shifted along the arrow's
					// direction so the arrow reaches that point, and (0,0) pulls it toward the
					// top-left.
					dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Welcome to the Doodle Defense tutorial!  Click in the bottom half of this box to scroll down. NEWBOX " +
					                                 "You can also scroll up by clicking in the top half of this box. NEWBOX Doodle Defense is a tower defense game where you must defend against waves of enemies. NEWBOX " +
					                                 "I'll explain more as we progress.");
					// isPaused stays true through every CREATEFIRSTTOWER step and is cleared only
					// after the wave-controls message in CREATEWALL closes.
					isPaused = true;
					
					break;
				}
				
				case States.CREATEFIRSTTOWER:
				{
					// The steps are separate ifs checked in order within one Update call. Each
					// CreateNewDialogueBox sets completed back to false, so at most one step
					// advances per call. For example, setting encounter 1 here makes the encounter
					// 1 check below fail in the same call.
					if(dialogueBox.completed && dialogueBoxEncounter == 0)
					{
						dialogueBoxEncounter = 1;
						guide.ShowGuide(150,200);
						dialogueBox.CreateNewDialogueBox(new Vector2(150,200), "Let's start by creating a tower. NEWBOX To create a tower. Simply click in the grid area and then select the 'ARROW TOWER' from below. NEWBOX " +
						                                 "Create a tower either in this spot that is being pointed to, or in the spot right below it");
					}
					if(dialogueBox.completed && dialogueBoxEncounter == 1)
					{
						// While the player places the tower, the guide points at the grid spot
						// (150,200), or at the menu at (50,450) once TowerMenu is open.
						if(TowerMenu.isOpen == false)
						{
							guide.ShowGuide(150,200);
						}
						else
						{
							guide.ShowGuide(50,450);
						}
						// Only the first tower built is judged. gridLocation.X of 1 matches what
						// the messages call the second column, and Y above 2 is an accepted spot.
						// Any other placement shows the retry text and sets the step to -1.
						if(GameController.towerManager.activeTowers.Count == 1)
						{
							if(GameController.towerManager.activeTowers[0].gridLocation.X == 1)
							{
								if(GameController.towerManager.activeTowers[0].gridLocation.Y > 2)
								{
									guide.HideGuide();
									dialogueBoxEncounter = 2;
									dialogueBox.CreateNewDialogueBox(new Vector2(0, 0), "Alright, great!  Let's move on. NEWBOX Before we begin some 'doodle' combat, " +
					                                                "we should probably cover some quick basics of your current screen");
								}
								else
								{
									dialogueBox.CreateNewDialogueBox(new Vector2(0, 0), "That's not quite right.  Let's try this again. NEWBOX " +
					                                                 "For this tutorial you should place the tower in one of the open spots in the second column");
									dialogueBoxEncounter = -1; //Tutorial failed
								}
							}
							else
							{
								dialogueBox.CreateNewDialogueBox(new Vector2(0, 0), "That's not quite right.  Let's try this again. NEWBOX " +
					                                                 "For this tutorial you should place the tower in one of the open spots in the second column");
									dialogueBoxEncounter = -1; //Tutorial failed
							}
						}
					}
					// Steps 2 through 4 are plain explanations: each waits for the previous box to
					// close, then points a new one at a part of the screen.
					if(dialogueBoxEncounter == 2 && dialogueBox.completed)
					{
						dialogueBoxEncounter = 3;
						dialogueBox.CreateNewDialogueBox(new Vector2(480, 400), "This is the basic information area.  You can see the Wave information for the level, gold, and health! NEWBOX The blue 'wave' icon, " +
						                                 "which looks suspiciously like a wizards hat, is your wave information. NEWBOX The yellow 'gold' icon is your current amount of gold.  This is used to create new towers and upgrade them. NEWBOX " +
						                                 "The red 'heart' icon is your remaining amount of lives. If the lives equal 0, the game will be over.");
					}
					if(dialogueBoxEncounter == 3 && dialogueBox.completed)
					{
						dialogueBoxEncounter = 4;
						dialogueBox.CreateNewDialogueBox(new Vector2(772,28), "You lose a life if a doodle reaches the end... NEWBOX The monsters will find the shortest path they can from start to finish. NEWBOX " +
						                                 "Prevent them from doing so by building up an inpenetrable doodle defense!");
					}
					if(dialogueBoxEncounter == 4 && dialogueBox.completed)
					{
						dialogueBoxEncounter = 5;
						dialogueBox.CreateNewDialogueBox(new Vector2(75,329), "This is where the creeps will start off from and make their way to the end. NEWBOX If you look above the start zone, you will see the creep order. NEWBOX " +
						                                 "That shows you what enemy is next and what to expect in the coming waves. NEWBOX The enemy in the bottom box is always the next enemy.  NEWBOX The timer above that tells you when the next wave is expected to come");
					}
					if(dialogueBoxEncounter == 5 && dialogueBox.completed)
					{
						dialogueBoxEncounter += 1;
						dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Alright, well that's enough of that.  Let's move on and get stared with some more tower creation. NEWBOX " +
						                                 "Let's start the flow of creeps and get the game going!");
						// Sets Arrow off and Wall on for the loaded level. CREATEWALL sets the
						// same two flags again before it asks for a wall.
						LevelLoader.LevelLoader.LoadedLevel.Arrow = false;
						LevelLoader.LevelLoader.LoadedLevel.Wall = true;
					}
					if(dialogueBoxEncounter == 6 && dialogueBox.completed)
					{
						// Pauses again for the wave-controls explanation and moves to CREATEWALL
						// in the same call. The first step there fires only after this box has
						// closed.
						isPaused = true;
						dialogueBoxEncounter = 7;
						dialogueBox.CreateNewDialogueBox(new Vector2(731,408), "Well... Let me say one more thing. NEWBOX Down here is the game/wave manipulation controls. You can skip and speed up waves. NEWBOX " +
						                                 "The button on the left is the 'Next Wave' button. NEWBOX Clicking that will send the next wave.  Red means you cannot send the next wave yet. NEWBOX " +
						                                 "The button on the right of that is the 'Speed up' Button. NEWBOX Clicking that will cycle the three different speeds:  x1, x2, and x3. NEWBOX " +
						                                 "Alright, I'll let you decide if and when to push that.");
						State = States.CREATEWALL;
					}
					
					break;
				}
				
				case States.CREATEWALL:
				{
					if(dialogueBoxEncounter == 7 && dialogueBox.completed)
					{
						// Unpauses once the last explanation closes so the wave can run. Step 8
						// then polls on every call.
						isPaused = false;
						dialogueBoxEncounter = 8;
					}
					if(dialogueBoxEncounter == 8)
					{
						// Waits for exactly three kills, then pauses and opens the wall-tower
						// lesson.
						if(Statistics.eneKilled == 3)
						{
							isPaused = true;
							LevelLoader.LevelLoader.LoadedLevel.Arrow = false;
							LevelLoader.LevelLoader.LoadedLevel.Wall = true;
							dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Hey! That wasn't so bad now was it?  That was just the start though. NEWBOX " +
							                                 "The arrow tower is a very important tower. It attacks both Ground AND Air units. NEWBOX " +
							                                 "But.. let's not worry about air units yet. All towers are unique in their own way. NEWBOX " +
						                                     "The one that is perhaps the most useful and yet doesn't attack is the 'Wall Tower'.");
							dialogueBoxEncounter = 9;
						}
					}
					if(dialogueBoxEncounter == 9 && dialogueBox.completed)
					{
						dialogueBox.CreateNewDialogueBox(new Vector2(170,271), "The 'Wall Tower' is the cheapest tower in the game. NEWBOX " +
						                                 "You earned enough gold in the last round and that is exactly what you need! NEWBOX " +
						                                 "Place a wall tower in the other gap area vertical to the arrow tower.");
						dialogueBoxEncounter = 10;
						guide.ShowGuide(150,250);
					}
					if(dialogueBoxEncounter == 10 && dialogueBox.completed)
					{
						// While the player places the wall, the guide points at (700,450) when the
						// menu is open, and otherwise at the grid spot (150,250).
						if(TowerMenu.isOpen == true)
						{
							guide.ShowGuide(700, 450);
						}
						else
						{
							guide.ShowGuide(150, 250);
						}
						
						// The check treats 38 walls as the starting count: 39 means one wall has
						// been added, and index 38 is read as the newest. As with the arrow tower,
						// X of 1 and Y above 2 pass. Anything else shows the retry text and sets
						// the step to -1.
						if(GameController.towerManager.walls.Count == 39)
						{
							if(GameController.towerManager.walls[38].gridLocation.X == 1)
							{
								if(GameController.towerManager.walls[38].gridLocation.Y > 2)
								{
									// A correct wall needs no message: the game unpauses, Wall is
									// switched off, and WALLUPGRADE waits for wave 3.
									isPaused = false;
									dialogueBoxEncounter = 11;
									State = States.WALLUPGRADE;
									LevelLoader.LevelLoader.LoadedLevel.Wall = false;
									guide.HideGuide();
								}
								else
								{
									dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Not quite right. Try and place it in the second column right next to the arrow tower. NEWBOX " +
					                                                 "That way you will prevent the enemies from taking that big short cut! ");
									dialogueBoxEncounter = -1; //Tutorial failed
								}
							}
							else
							{
								dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Not quite right. Try and place it in the second column right next to the arrow tower. NEWBOX " +
					                                                 "That way you will prevent the enemies from taking that big short cut! ");
									dialogueBoxEncounter = -1; //Tutorial failed
							}
						}
					}
					break;
				}
				
				case States.WALLUPGRADE:
				{
					// Starts the upgrade lesson only at wave 3. The Arrow flag is turned back on
					// before the instructions to upgrade the wall into an arrow tower.
					if(dialogueBoxEncounter == 11 && dialogueBox.completed == true && Statistics.waves_cur == 3)
					{
						LevelLoader.LevelLoader.LoadedLevel.Arrow = true;
						isPaused = true;
						dialogueBox.CreateNewDialogueBox(new Vector2(223,273), "Good! The wall will serve as a good maze tool in the future. NEWBOX " +
						                                 "You may have also noticed the dark black nodes on the grid already. NEWBOX " +
						                                 "These nodes are filling the grid up and are not removeable or addable. NEWBOX " +
						                                 "They cannot be built on and are called 'Blocks' NEWBOX The enemies now will be far too difficult for just your one tower. NEWBOX " +
						                                 "We don't have room for another tower, but we can upgrade the wall. NEWBOX " +
						                                 "Click on your wall that you placed and upgrade it to an 'Arrow Tower'. NEWBOX " +
						                                 "Notice the price though of the arrow tower! It's 3 more than base cost! NEWBOX " +
						                                 "Building multiple towers of the same type will result in higher prices for that type of tower. NEWBOX " +
						                                 "Upgrading a 'Wall Tower' into a different tower will not cost you more and will not cost you less than if you did " +
						                                 "not start off with a Wall Tower in that position. NEWBOX ");
						dialogueBoxEncounter = 12;
					}
					if(dialogueBoxEncounter == 12 && dialogueBox.completed)
					{
						// The guide points at the menu while it is open, at the player's wall
						// while it still exists (39 walls), and is hidden once the wall is gone.
						if(TowerMenu.isOpen == true)
						{
							guide.ShowGuide(50,450);
						}
						else if(GameController.towerManager.walls.Count == 39)
						{
							guide.ShowGuide(GameController.towerManager.walls[GameController.towerManager.walls.Count - 1].position.X, GameController.towerManager.walls[GameController.towerManager.walls.Count - 1].position.Y);
						}
						else
						{
							guide.HideGuide();
						}
						
						// Cleared on every call while waiting, so the game keeps running between
						// the upgrade and wave 4.
						isPaused = false;
						// The upgrade counts once the wall count is back to 38 (the wall became a
						// tower) and the current wave is 4. If the upgrade happens earlier, the
						// guide stays hidden until wave 4 arrives.
						if(GameController.towerManager.walls.Count == 38 &&
					    	Statistics.waves_cur == 4)
						{
							LevelLoader.LevelLoader.LoadedLevel.CanInitialUpgrade = true;
							LevelLoader.LevelLoader.LoadedLevel.Arrow = true;
							isPaused = true;
							guide.HideGuide();
							dialogueBoxEncounter = 13;
							dialogueBox.CreateNewDialogueBox(new Vector2(223,273), "Getting harder still. There are many other things that towers can do. NEWBOX " +
						                                 	 "You can upgrade towers multiple times and also into different elements. NEWBOX " +
						                                 	 "You'll discover those as you play the game more.  Just keep in mind these things: NEWBOX " +
						                                 	 "Each tower has advantages and disadvantages.  Placement is very important. NEWBOX " +
						                                 	 "I'll unlock basic upgrades for you. Go ahead and select the tower. NEWBOX " +
						                                 	 "Then click on the upgrade button to make it a level 1 Normal Tower. NEWBOX " +
						                                 	 "Notice that upgrading it is much cheaper than building a new tower!");
							State = States.NORMALUPGRADE;
						}
					}
					break;
				}
				case States.NORMALUPGRADE:
				{
					if(dialogueBoxEncounter == 13 && dialogueBox.completed)
					{
						if(TowerMenu.isOpen == false)
						{
							// With the menu closed, the guide points at the last entry of towers,
							// so that list must hold at least one tower here.
							guide.ShowGuide(GameController.towerManager.towers[GameController.towerManager.towers.Count-1].position.X, GameController.towerManager.towers[GameController.towerManager.towers.Count-1].position.Y);
						}
						else
						{
							guide.ShowGuide(50,450);
						}
						
						// Passes when either of the first two active towers reaches level 1.
						// Because || short-circuits, activeTowers[1] is read only when the first
						// tower is not level 1.
						if(GameController.towerManager.activeTowers[0].level == 1 || GameController.towerManager.activeTowers[1].level == 1)
						{
							dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "Smashing! NEWBOX Slowly making our way to the end of this tutorial.  NEWBOX " +
						                                 	 "Notice that there is only one wave left now. NEWBOX Enemies will " +
						                                 	 "always get progressively harder through levels. NEWBOX Not only that, but there is more than one enemy! You have only been introduced " +
						                                 	 "to one of them so far. NEWBOX This is the 'Normal Doodle'  It has standard health and speed. NEWBOX The other's you'll " +
						                                 	 "find out about on your own! Go ahead and continue playing. ");
							isPaused = true;
							guide.HideGuide();
							dialogueBoxEncounter = 14;
							State = States.WAIT;
						}
					}
					break;
				}
				case States.WAIT:
				{
					// The final steps, 14 to 16, are messages, each again gated on the previous
					// box closing.
					if(dialogueBoxEncounter == 14 && dialogueBox.completed == true)
					{
						dialogueBoxEncounter = 15;
						dialogueBox.CreateNewDialogueBox(new Vector2(58,309), "You may have noticed that this doodle looks... bigger. NEWBOX This is a 'Boss Doodle.'  Every doodle has a boss version. NEWBOX " +
						                                 "Boss Doodles have many times more health, but are also a little slower. NEWBOX " +
						                                 "Make sure your two towers are upgraded fully and let's see what happens! ");
					}
					if(dialogueBoxEncounter == 15 && dialogueBox.completed == true)
					{
						dialogueBox.CreateNewDialogueBox(new Vector2(0,0), "The tutorial is pretty much over now. NEWBOX " +
						                                 "As you beat levels, you'll unlock new levels and new challenges. Enemies will change and so will towers. NEWBOX " +
						                                 "You can always pause the game and see your statistics and options by pressing the back button on the phone. NEWBOX " +
						                                 "And besides that... I don't have anything else to offer! Good luck and have fun! ");
						dialogueBoxEncounter = 16;
					}
					if(dialogueBoxEncounter == 16 && dialogueBox.completed == true)
					{
						isPaused = false;
						// After the last message the game unpauses, and the tutorial moves to EXIT
						// only once no enemies remain active. EXIT sets no flags here.
						if(GameController.waveManager.listOfActiveEnemies.Count <= 0)
						{
							State = States.EXIT;
						}
					}
					break;
				}
				case States.EXIT:
				{
					break;
				}
				default:
					break;
			}
			
			// Runs on every call, whatever the State. A -1 step raises wasFailed only after the
			// failure message has faded out, because completed stays false while the message
			// shows.
			if(dialogueBoxEncounter == -1 && dialogueBox.completed == true)
			{
				wasFailed = true;
			}
			// The skip button works as a press and release pair. Input already marked resolved by
			// other code is ignored, and input handled here is marked resolved for any code that
			// checks the flag afterwards.
			if(InputManager.IsPressed && !InputManager.InputResolved)
			{
				if(skipButton.boundingBox.Contains(InputManager.touchLocation))
				{
					InputManager.InputResolved = true;
					// ChangeState(true) is called only when the button is not already pressed, so
					// a held press does not repeat it.
					if(skipButton.isPressed == false)
					{
						skipButton.ChangeState(true);
					}
				}
				else
				if(skipButton.isPressed == true)
				{
					// A press anywhere else returns the button to its unpressed state.
					skipButton.ChangeState(false);
				}
			}else
			if(InputManager.IsReleased && !InputManager.InputResolved)
			{
				if(skipButton.boundingBox.Contains(InputManager.touchLocation))
				{
					InputManager.InputResolved = true;
					// A release on the button sets wasSkipped. This method does nothing else to
					// stop the tutorial.
					skipButton.ChangeState(false);
					wasSkipped = true;
				}	
			}
		}
		
		public void Draw()
		{
		}
		
	}
}
