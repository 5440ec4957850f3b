using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LightningDamage : MonoBehaviour {
    public int damage;
    public bool alwaysKill = false;
    public bool doDamageOverTime;
    public List<GridObject> areasToDamage = new List<GridObject>();
    public float damageDelay = 0.3f;

    /// <summary>
    /// This collects the Entity standing on each listed tile, skipping null or empty tiles, and
    /// starts damage only if at least one entity was found.
    /// </summary>
    public void DoDamage()
    {
        if(areasToDamage.Count > 0)
        {//deal with the list of things to be damaged
            List<Entity> lifeformsBeingDamaged = new List<Entity>();
            foreach(GridObject v in areasToDamage)
            {
                if(v != null)
                {
                    Entity entity = v.GetRelativeGridObjectWithComponent<Entity>(IntVector2.zero, null);
                    if(entity != null)
                    {
                        lifeformsBeingDamaged.Add(entity);
                    }
                }
            }
            if(lifeformsBeingDamaged.Count > 0)
            {
                StartCoroutine(DoDamage(lifeformsBeingDamaged));
            }
        }
    }

    IEnumerator DoDamage(List<Entity> lifeformsBeingDamaged)
    {
        // With a damageDelay of 0 or less, damage starts in the same frame.
        if (damageDelay > 0)
        {
            yield return new WaitForSeconds(damageDelay);
        }
        if (doDamageOverTime)
        {//damage over time
            StartCoroutine(DamageCoroutine(lifeformsBeingDamaged, damage));
        } else
        {//instant damage
            for (int i = 0; i < lifeformsBeingDamaged.Count; i++)
            {//damage all in list
                if (lifeformsBeingDamaged[i] != null)
                {//if enemy exsits
                    Entity entity = lifeformsBeingDamaged[i];
                    if (entity != null)
                    {
                        entity.Damage(new DamageInfo(damage, DamageType.Laser, this.gameObject, entity.gameObject, this.gameObject, true, false, null));
                    }
                }
            }
        }
    }

    //deal damage in x seconds, slower then the flash
    IEnumerator DamageCoroutine(List<Entity> _lifeformsToDamage, int damageToDo)
    {
        // Without LightningValues the damage is spread over 1 second, otherwise over the lightning
        // duration minus 0.3 seconds. If that is 0 or less, the loop is skipped and the remainder
        // below is dealt in one hit.
        float t = 0;
        float duration = 1;
        LightningValues lightning = GetComponent<LightningValues>();
        if (lightning != null)
        {//if lightning exsits, gets the lightning duration to reference back
            duration = lightning.LightningDuration - 0.3f;
        }
        float damageOverTime = 0;
        float thisFrameTime = 0f;
        int damageDone = 0;
        int damageThisFrame = 0;
        while (t < duration)
        {
            thisFrameTime = Time.deltaTime;
            // This is float division: 10 damage over 0.7 s is about 14.3 per second, or 0.23 in a
            // frame of 0.016 s.
            damageOverTime = damageToDo / duration;
            foreach(Entity LF in _lifeformsToDamage)
            {//damage all in list
                if (alwaysKill)
                {//deal with laser tank max and current HP and set damage over time relative to length of lightning to kill enemy
                    // With alwaysKill, the target becomes each entity's max health and the
                    // progress its missing health, so the rate scales to empty the bar over the
                    // duration.
                    damageToDo = LF.Health.Max.Value;
                    damageDone = LF.Health.Max.Value - LF.Health.Current.Value;
                    damageOverTime = damageToDo / duration;
                }
                if(damageDone < damageToDo)
                {//math stuff to get damage relative to times when damage rounds (5.5f damage will only do 5 damage)
                    // Rounding up deals at least 1 per frame while below the target, so a 0.23
                    // share becomes 1 and is not lost.
                    damageThisFrame = Mathf.CeilToInt(damageOverTime * thisFrameTime);
                    if(damageDone > damageToDo)
                    {
                        damageThisFrame -= (damageDone - damageToDo);
                    }
                    damageDone = Mathf.Clamp(damageDone, 0, damageToDo);
                    if (LF.Health.Current.Value > 0)//if enemy exsits
                    {//do the damage
                        LF.Damage(new DamageInfo(damageThisFrame, DamageType.Laser, this.gameObject, LF.gameObject, this.gameObject, true, false, null));
                    }
                }
            }
            // damageDone is advanced once per frame from the last damageThisFrame, and the same
            // count is shared by every entity in the list.
            damageDone += damageThisFrame;
            t += thisFrameTime;
            yield return null;
        }
        // Survivors are then hit once for damageToDo minus damageDone. With alwaysKill, each
        // entity is instead hit for damage every frame until its health reaches 0.
        if(damageDone < damageToDo || alwaysKill)
        {//damage all until dead if left enemy left
            foreach (Entity LF in _lifeformsToDamage)
            {
                if (!alwaysKill)
                {
                    if (LF.Health.Current.Value > 0)
                    {
                        int remainingDamage = damageToDo - damageDone;
                        LF.Damage(new DamageInfo(remainingDamage, DamageType.Laser, this.gameObject, LF.gameObject, this.gameObject, true, false, null));
                    }
                }
                else
                {//deal with laser tank things
                    while (LF.Health.Current.Value > 0)
                    {
                        LF.Damage(new DamageInfo(damage, DamageType.Laser, this.gameObject, LF.gameObject, this.gameObject, true, false, null));
                        yield return null;
                    }
                }
            }
        }
    }
}
