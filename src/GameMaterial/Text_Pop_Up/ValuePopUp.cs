/*
 * Shows a signed number such as "+ 5" or "- 5" as floating text whose alpha changes once per
 * Update call: by default it fades out while drifting up, and in incrementing mode it fades in
 * while drifting right. Callers keep calling Update and check IsStillAlive to know when the pop-up
 * has run its course.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Graphics.Display;
using Doodle_Defense;

namespace GameMaterial.Text_Pop_Up
{
	public class ValuePopUp : FloatingText
	{
		int lifeTime; // In Update Calls
		int transitionValue;
		public bool incrementing;
		public bool deleteOnFinish;
		
		public ValuePopUp(Rectangle rect, int val, int _life, Color _color, bool positive) : base(FloatingText.Alignment.MIDDLE, rect, Game1.font_Sketch, _color, 0f, 1.2f)
		{
			this.lifeTime = _life;
			// Alpha step per update, for example _life 30 gives 255/30 = 8. _life must be
			// non-zero, or the division throws.
			this.transitionValue = 255/_life;
			this.Enabled = this.Visible = true;
			if(positive)
				this.Text = "+ " + val;
			else
				this.Text = "- " + val;
			curColor = this.fullColor;
			incrementing = false;
			deleteOnFinish = true;
		}
		
		public ValuePopUp(Rectangle rect, int val, int _life, Color _color, bool positive, bool _incrementing, bool _deleteOnFinish) : base(FloatingText.Alignment.MIDDLE, rect, Game1.font_Sketch, _color, 0f, 1.2f)
		{
			this.lifeTime = _life;
			this.transitionValue = 255/_life;
			this.Enabled = this.Visible = true;
			if(positive)
				this.Text = "+ " + val;
			else
				this.Text = "- " + val;
			curColor = Color.Transparent;
			fullColor = _color;
			incrementing = _incrementing;
			deleteOnFinish = _deleteOnFinish;
		}
		
		public override void Update()
		{
			if(incrementing == true)
			{
				lifeTime -= 1;
				if(curColor.A < fullColor.A)
				{
					// Clamps the last step so the byte alpha lands exactly on fullColor.A instead
					// of overshooting it.
					if((fullColor.A - curColor.A) < (byte)transitionValue)
						curColor.A = fullColor.A;
					else
						curColor.A += (byte)transitionValue;
					if(curColor.A < 255)
						position.X = position.X + .5f;
				}
			}else
			{
				lifeTime -= 1;
				if(curColor.A > 0)
				{
					if(curColor.A < (byte)transitionValue)
						curColor.A = 0;
					else
						curColor.A -= (byte)transitionValue;
					position.Y -= .5f;
				}
			}
			base.Update();
		}
		
		public bool IsStillAlive()
		{
			// lifeTime counts down from _life, so the pop-up stays alive for _life + 1 updates:
			// with 30 it reaches -1 on the 31st call.
			if(this.lifeTime >= 0)
			{
				return true;
			}
			else
			return false;
		}
	}
}
