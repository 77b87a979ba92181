/*
 * Tutorial pointer sprite that spins and can be shown at a given point or hidden. It starts
 * enabled but invisible. ShowGuide moves it and makes it visible, HideGuide only hides it, and
 * each Update adds rotationSpeed to the rotation before the base animation update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Doodle_Defense.GameMaterial.Training
{
    class Guide : Graphics.Animation.AnimatedEntity
    {
        float rotationSpeed;

        public Guide(float _rotationSpeed)
            : base("Artwork/Buttons/Tutorial/Guide", 0.0f, true)
        {
            rotationSpeed = _rotationSpeed;
            Enabled = true;
            Visible = false;
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Update()
        {
            rotation += rotationSpeed;

            base.Update();
        }

        public void ShowGuide(float _x, float _y)
        {
            Visible = true;

            position.X = _x;
            position.Y = _y;
        }

        public void HideGuide()
        {
            Visible = false;
        }
    }
}
