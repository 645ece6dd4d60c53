/*
 * Each frame, when the event system's selection changes to a direct child of the ScrollRect's
 * content, this tweens the vertical scroll over half a second with DOTween to bring that child
 * toward the middle of the viewport. PrevSelection stops the tween from restarting every frame for
 * the same selection.
 */
using UnityEngine.EventSystems;
using DG.Tweening;

namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("UI/Extensions/UIScrollToSelection")]
	[RequireComponent(typeof(ScrollRect))]
	public class UIScrollToSelection : MonoBehaviour
	{
		protected ScrollRect TargetScrollRect;
		protected RectTransform PrevSelection;

		protected virtual void Awake()
		{
			TargetScrollRect = GetComponent<ScrollRect>();
		}

		protected virtual void Start() {}

		protected virtual void Update()
		{
			ScrollRectToLevelSelection();
		}
     
		private void ScrollRectToLevelSelection()
		{
			if (TargetScrollRect == null || TargetScrollRect.content == null || TargetScrollRect.viewport == null)
				return;

			EventSystem currentEventSystem = EventSystem.current;  
			RectTransform currentSelected = currentEventSystem.currentSelectedGameObject != null ? currentEventSystem.currentSelectedGameObject.GetComponent<RectTransform>() : null;  
         
			// Only direct children of content are handled; nested selections are ignored.
			if (currentSelected == null || currentSelected.transform.parent != TargetScrollRect.content.transform)
				return;
         
			if (currentSelected == PrevSelection)
				return;

			float selectionHeight = currentSelected.rect.height;
			// Example: anchoredPosition.y of -100, height 50 and pivot 0.5 give 100 - 25 = 75, the
			// distance of the item's top edge below its anchor.
			float selectionPos = -currentSelected.anchoredPosition.y + selectionHeight * (currentSelected.pivot.y - 1);
         
			float contentHeight = TargetScrollRect.content.rect.height - selectionHeight;
			float viewportHeight = TargetScrollRect.viewport.rect.height;

			float temp = selectionPos / contentHeight;
			float newTargetScrollPos = selectionPos + viewportHeight * (temp - 0.5f);
			float t = newTargetScrollPos / contentHeight;
			// verticalNormalizedPosition is 1 at the top, so the fraction is inverted and clamped
			// to the range 0 to 1.
			float newVerticalNormalizedPosition = Mathf.Clamp01(1 - t);

			// Stops any running tween on this ScrollRect so that quick selection changes don't
			// pull against each other.
			TargetScrollRect.DOKill();
			DOTween.To(() => TargetScrollRect.verticalNormalizedPosition, x => TargetScrollRect.verticalNormalizedPosition = x, newVerticalNormalizedPosition, 0.5f).SetTarget(TargetScrollRect);

			PrevSelection = currentSelected;
		}
	}
}
