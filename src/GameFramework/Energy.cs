/*
 * Handles an energy chest pickup: Awake caches its icon, particle system, animation and collider,
 * and OnTakeEnergy plays the opening effects.
 */
using UnityEngine;

namespace GameFramework
{
    public class Energy : MonoBehaviour
    {
        private GameObject _nitroIcon;
        private ParticleSystem _effects;
        private Animation _animation;
        private BoxCollider2D _collider;
        
        public void Awake()
        {
            _nitroIcon = transform.FindChild("nitroboost_icon").gameObject;
            _effects = transform.FindChild("energy_chest_particles").GetComponent<ParticleSystem>();
            _animation = transform.GetComponent<Animation>();
            _collider = transform.GetComponent<BoxCollider2D>();
        }
        
        /// <summary>
        /// Needs Awake first; disabling the collider stops further collisions while the icon hides
        /// and the chest animation and particles play.
        /// </summary>
        public void OnTakeEnergy()
        {
            _collider.enabled = false;
            _nitroIcon.SetActive(false);
            _animation.Play("chest_anims");
            _effects.Play();
        }
    }
}
