/*
 * A tower that targets only flying enemies and adds itself to the game when constructed. Each
 * Attack fires a first-stage flak shell that can chain to further air targets, using the tower's
 * damage and status values.
 */
using GameMaterial.Entities.Projectiles;

namespace GameMaterial.Entities.Towers
{
    class AntiAir : Tower
    {
        public AntiAir(DTower _t) : base("Artwork\\Towers\\ANTIAIR "+ _t.element)
        {
            this.stats = _t.stats;
            this.element = _t.element;
            this.stats = _t.stats;
            this.element = _t.element;
            this.type = _t.type;
            this.level = _t.level;
            this.cooldown = 0;
            this.canAttackAir = true;
            this.canAttackGround = false;
            GameController.QueueAdditionalContent.Add(this);
        }

        public override void Attack()
        {
            Flak newFlak = new Flak(this.element, true);
            newFlak.CreateProjectile(this.target, this.position, stats.damage, stats.uDamage, stats.uDuration);
            GameController.QueueAdditionalContent.Add(newFlak);

            Audio.SoundManager.PlaySound("AA_Shot");
        }
    }
}
