/*
 * Tutorial enemy that, while checkAvoid is set, counts itself once as avoided when the player
 * rises more than 2 units above it. Touching the player forwards it to Tutorial.Instance, and Die
 * turns it off.
 */
using DG.Tweening;
using GameFramework;
using UnityEngine;

public class TutorialEnemy : MonoBehaviour
{
    public bool checkAvoid;

    void FixedUpdate()
    {
        if (!checkAvoid)
            return;
        if (PlayerController.Instance != null)
        {
            if (PlayerController.Instance.transform.position.y > transform.position.y + 2)
            {
                // The sound follows the count before increment: 0 plays Combo_x2, 1 Combo_x3, 2
                // Combo_x4; higher counts are silent.
                switch (SessionStatsManager.Instance.SessionStats.AvoidMonster)
                    {
                        case 0:
                            SoundManager.PlaySound("Combo_x2");
                            break;
                        case 1:
                            SoundManager.PlaySound("Combo_x3");
                            break;
                        case 2:
                            SoundManager.PlaySound("Combo_x4");
                            break;
                    }
                SessionStatsManager.Instance.SessionStats.AvoidMonster += 1;
                checkAvoid = false;

            }
        }
    }

    public void Die()
    {
        checkAvoid = false;
        // The collider goes at once so no trigger fires during the 2-second shrink before
        // destruction.
        var collider = GetComponent<Collider2D>();
        if(collider != null)
        {
            Destroy(collider);
        }

        EffectsManager.PlayEffect("holoDeath", transform.position, transform.rotation, 3.0f);
        transform.DOScale(Vector3.zero, 0.3f).SetEase(Ease.InBack);

        Destroy(gameObject, 2.0f);
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.CompareTag("Player"))
        {
            Tutorial.Instance.HitEnemyWhenInvulnerable(this);
        }
    }
}
