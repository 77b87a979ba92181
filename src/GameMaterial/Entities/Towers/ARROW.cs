/*
 * A tower that targets both air and ground and registers itself with the game when built. Each
 * Attack fires one arrow of the tower's element at the current target, with the damage and status
 * values from its stats, and plays a shot sound.
 */
namespace GameMaterial.Entities.Towers
{
    #region Arrow
    class ArrowTower : Tower
    {
        public ArrowTower(DTower _t)
            : base("Artwork\\Towers\\ARROW " + _t.element)
        {
            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;
            this.level = _t.level;
            this.cooldown = 0;

            this.canAttackAir = true;
            this.canAttackGround = true;
            GameController.QueueAdditionalContent.Add(this);
        }

        public override void Attack()
        {
            Projectiles.Arrow newArrow = new Projectiles.Arrow(this.element);
            newArrow.CreateProjectile(this.target, this.position, stats.damage, stats.uDamage, stats.uDuration);
            GameController.QueueAdditionalContent.Add(newArrow);

            Audio.SoundManager.PlaySound("Arrow_Shot");
        }
    }
    #endregion
}
