/*
 * Tracks the floating value pop-ups currently on screen and drops each one whose life has run out.
 * LoadContent must run before the other methods, since it creates both lists; UnloadContent pulls
 * the pop-ups out of the given screen strings and nulls the lists again. Pop-ups are added through
 * CreateNewPopUp and ticked by Update, which first collects finished ones by index and then
 * removes them. hasUpdatingPopUp reports whether any incrementing pop-up has not yet reached full
 * alpha.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Graphics.Display;

namespace GameMaterial.Text_Pop_Up
{
    public class ValuePopUpManager
    {
        #region Variables
        /// <summary>
        /// Kept in insertion order, so the last entry is the newest pop-up.
        /// </summary>
        private List<FloatingText> ListOfActivePopUps;
        /// <summary>
        /// Indices into ListOfActivePopUps gathered during Update, in ascending order.
        /// </summary>
        private List<int> PopUpsToRemove;

        #endregion

        #region Load/Unload Methods

        public void LoadContent()
        {
            ListOfActivePopUps = new List<FloatingText>();
            PopUpsToRemove = new List<int>();
        }

        public void UnloadContent(List<FloatingText> _screenstrings)
        {
            // Walks backward so RemoveAt never shifts an index still to be visited.
            for (int i = ListOfActivePopUps.Count - 1; i >= 0; i--)
            {
                _screenstrings.Remove(ListOfActivePopUps[i]);
                ListOfActivePopUps[i] = null;
                ListOfActivePopUps.RemoveAt(i);
            }
            ListOfActivePopUps.Clear();
            ListOfActivePopUps = null;
            PopUpsToRemove.Clear();
            PopUpsToRemove = null;
        }

        #endregion
        #region Utility Methods

        /// <summary>
        /// Returns the most recently added pop up, or null if there is none
        /// </summary>
        public FloatingText getLastActivePopUp()
        {
            if (ListOfActivePopUps.Count != 0)
            {
                return ListOfActivePopUps[ListOfActivePopUps.Count - 1];
            }
            else //incase the list is currently empty
            {
                return null;
            }
        }

        public void removeLastPopUp()
        {
            if (ListOfActivePopUps.Count != 0)
            {
                // Blanks the text before dropping the pop-up from the list; it is not disposed or
                // queued for string removal, unlike in Update.
                ListOfActivePopUps[ListOfActivePopUps.Count - 1].Text = "";
                ListOfActivePopUps.RemoveAt(ListOfActivePopUps.Count - 1);
                
            }
        }

        #endregion

        #region Update Method
        public void Update()
        {
            // Each element is cast to ValuePopUp because the life check and the delete flag live
            // on that type.
            foreach (GameMaterial.Text_Pop_Up.ValuePopUp element in ListOfActivePopUps)
            {
                element.Update();
                // Pop-ups created with deleteOnFinish false stay in the list after their life
                // ends.
                if (!element.IsStillAlive() && element.deleteOnFinish == true)
                {
                    PopUpsToRemove.Add(ListOfActivePopUps.IndexOf(element));
                    GameController.QueueRemoveStrings.Add(element);
                }
            }
            // Indices were added in ascending order, so removing from the last one back keeps the
            // earlier ones valid; for example, collected [1, 4] removes index 4 and then 1. Each
            // pass also pops that index, leaving the list empty for the next frame.
            for (int i = PopUpsToRemove.Count; i > 0; i--)
            {
                ListOfActivePopUps[PopUpsToRemove[i - 1]].Dispose(true);
                ListOfActivePopUps[PopUpsToRemove[i - 1]] = null;
                ListOfActivePopUps.RemoveAt(PopUpsToRemove[i - 1]);
                PopUpsToRemove.RemoveAt(PopUpsToRemove.Count - 1);
            }
        }

        #endregion

        #region Creating Pop up

        public void CreateNewPopUp(Rectangle rect, int value, int life, Color _color, bool positive)
        {
            ValuePopUp newPopUp = new ValuePopUp(rect, value, life, _color, positive);
            ListOfActivePopUps.Add(newPopUp);
            // Only this overload queues the pop-up with GameController's added strings.
            GameController.QueueAdditionalStrings.Add(newPopUp);
        }

        public void CreateNewPopUp(Rectangle rect, int value, int life, Color _color, bool positive, bool incrementing, bool deleteOnfinish)
        {
            ValuePopUp newPopUp = new ValuePopUp(rect, value, life, _color, positive, incrementing, deleteOnfinish);
            ListOfActivePopUps.Add(newPopUp);
        }

        public bool hasUpdatingPopUp()
        {
            // Null before LoadContent or after UnloadContent, which is read as nothing updating.
            if (ListOfActivePopUps == null)
            {
                return false;
            }
            bool stopCalculating = true; 
            if (ListOfActivePopUps.Count >= 1)
            {
                // Returns true at the first incrementing pop-up whose current alpha is below its
                // full alpha; non-incrementing ones are ignored.
                foreach (ValuePopUp element in ListOfActivePopUps)
                {
                    if (element.incrementing == true)
                    {
                        if (element.curColor.A >= element.fullColor.A)
                        {
                            stopCalculating = true;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            else
            {
                stopCalculating = true;
            }
            // stopCalculating is true on every path that reaches here, so the method returns false
            // whenever no incrementing pop-up is still below full alpha.
            if (stopCalculating)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion
    }
}
