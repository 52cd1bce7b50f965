/*
 * Tracks a character's health from maxHealth, optionally regenerating it. On fatal damage, it
 * removes movement control and turns the body into a ragdoll. It also reports a kill once when an
 * AI component that was present at start has since been destroyed.
 */
using UnityEngine;

public class HealthComponent : MonoBehaviour {

	private float health;
    public float maxHealth;
    public bool refillHealth;

    AI ai;
    bool aiStartsNull;

    void Start()
    {
        health = maxHealth;
        ai = this.gameObject.GetComponent<AI>();
        // Remembers whether AI was absent at start, so characters without AI never report a kill.
        if (ai == null) aiStartsNull = true;
    }



    void Update()
    {
        if(refillHealth && health < maxHealth)
        {
            // Regenerates 3 points per second of scaled time.
            health += 3 * Time.deltaTime;
        }

        if (ai == null && (aiStartsNull == false)){
            KillNotifier.enemyKilled();
            // Removing the component makes the kill report happen only once.
            Destroy(this);
        }
    }


    public float Health
    {
        get { return health; }
    }


    public bool addDamage(float amount)
    {

        // Returns false once health reaches zero or less: 10 health taking 15 damage leaves -5 and
        // kills the character.
        health -= amount;

        if(health <= 0)
        {
            killCharacter();
            return false;
        }

        return true;

    }

    void killCharacter()
    {
        if(this.gameObject.GetComponent<CharacterMovementController>() != null)
        {
            Destroy(this.gameObject.GetComponent<CharacterMovementController>());
        }

        if (this.gameObject.GetComponent<CharacterBodyParts>() != null)
        {
            if(this.gameObject.GetComponentInChildren<Weapon>() != null)
            {
                // The held weapon is reset before the ragdoll is built.
                this.gameObject.GetComponentInChildren<Weapon>().resetWeapon();
            }
            this.gameObject.GetComponent<CharacterBodyParts>().createCompleteRagdoll();
        }
        
    }

}
