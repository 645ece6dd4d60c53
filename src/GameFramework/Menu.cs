/*
 * Base for animated UI screens: setting isOpen to true activates the object and runs the OpenMenu
 * coroutine, and setting it false runs CloseMenu, which ends by deactivating the object. The
 * coroutines drive the Animator's isOpen flag and the CanvasGroup alpha, enable back-button
 * handling while open, and, when _useCallbacks is set, call the virtual hooks OnActivated,
 * OnFinishOpening, OnStartClosing and OnDeactivated in that order. BackPressed forwards to
 * OnBackPressed only between the listen steps of opening and closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameFramework
{
    public class Menu : MonoBehaviour
    {
        #region Private fields
        Animator _animatorCache;
        CanvasGroup _canvasGroupCache;
        bool _isOpened;
        bool _isListenForBack;
        /// <summary>
        /// Set true on each open and never cleared in this class, so once a menu has opened through
        /// isOpen the close hooks run too.
        /// </summary>
        bool _useCallbacks;
        #endregion

        #region Cached component
        /// <summary>
        /// Looks the component up on first use and caches it; while no Animator exists the cache
        /// stays null and each access searches again.
        /// </summary>
        Animator _animator
        {
            get
            {
                if (_animatorCache != null)
                {
                    return _animatorCache;
                }
                _animatorCache = GetComponent<Animator>();
                return _animatorCache;
            }
        }

        CanvasGroup _canvasGroup
        {
            get
            {
                if (_canvasGroupCache != null)
                {
                    return _canvasGroupCache;
                }
                _canvasGroupCache = GetComponent<CanvasGroup>();
                return _canvasGroupCache;
            }
        }
        #endregion

        public bool isOpen
        {
            get
            {
                return _isOpened;
            }
            set
            {
                // Interactable follows the requested value even when the open state is unchanged.
                if (_canvasGroup != null)
                {
                    _canvasGroup.interactable = value;
                }
                if (_isOpened != value)
                {
                    if (value)
                    {
                        _useCallbacks = true;
                        gameObject.SetActive(true);
                        // Coroutines are started and stopped by name so that opening cancels a
                        // close in progress and vice versa; the name-based StopCoroutine only
                        // matches name-based starts.
                        StopCoroutine("CloseMenu");
                        StartCoroutine("OpenMenu");
                    }
                    else
                    {
                        StopCoroutine("OpenMenu");
                        StartCoroutine("CloseMenu");
                    }
                    // The flag flips at once, before any animation runs, so isOpen reports the
                    // target state rather than the visible one.
                    _isOpened = value;
                }
            }
        }

        public virtual void Preload()
        {
            //nop
        }

        IEnumerator OpenMenu()
        {
            // Waits one frame plus 0.1 s after reactivation before setting the animator flag.
            yield return null;

            yield return new WaitForSeconds(0.1f);

            _animator.SetBool("isOpen", true);
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 1f;
            }

            yield return null;

            //start listen Back button signals
            StartListenBack();

            if (_useCallbacks)
            {
                OnActivated();
            }

            // OnFinishOpening follows OnActivated by 0.5 s.
            yield return new WaitForSeconds(0.5f);

            if (_useCallbacks)
            {
                OnFinishOpening();
            }

            yield return null;
        }

        IEnumerator CloseMenu()
        {
            //stop listen Back button signals
            StopListenBack();

            if (_useCallbacks)
            {
                OnStartClosing();
            }

            yield return null;
            _animator.SetBool("isOpen", false);

            // The alpha drop, OnDeactivated and deactivation wait 2 s for the close animation;
            // reopening in that window stops this coroutine, so the object stays active.
            yield return new WaitForSeconds(2f);

            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = 0f;
            }

            if (_useCallbacks)
            {
                OnDeactivated();
            }
            yield return null;
            gameObject.SetActive(false);
        }

        // IMPORTANT: strictly do not rely on this method
        // when switching from one UI tree to another
        protected virtual void OnActivated()
        {

        }

        protected virtual void OnDeactivated()
        {

        }

        protected virtual void OnFinishOpening()
        {
            //nop
        }

        protected virtual void OnStartClosing()
        {
            //nop
        }

        protected virtual bool OnBackPressed()
        {
            return false;
        }

        private void StartListenBack()
        {
            _isListenForBack = true;
        }

        private void StopListenBack()
        {
            _isListenForBack = false;
        }

        /// <summary>
        /// Returns true only when listening and the override reports the signal handled; the base
        /// OnBackPressed returns false.
        /// </summary>
        public bool BackPressed()
        {
            if (_isListenForBack)
            {
                return OnBackPressed();
            }
            return false;
        }
    }
}
