using UnityEngine;

namespace BraviLor.Scripts.Utilities
{
    public static class RectTransformUtilityExtension
    {
        public static void SetPivot(this RectTransform rectTransform, Vector2 pivot)
        {
            // Changing the pivot alone would move the rect visually; this offset, scaled by size,
            // local scale and rotation, is subtracted from localPosition so the rect stays where
            // it was on screen.
            var deltaPivot = rectTransform.pivot - pivot;
            Vector2 deltaPosition = deltaPivot;
            deltaPosition.Scale(rectTransform.rect.size);
            deltaPosition.Scale(rectTransform.localScale);
            deltaPosition = rectTransform.rotation * deltaPosition;
            rectTransform.pivot = pivot;
            rectTransform.localPosition -= (Vector3)deltaPosition;
        }
        
        public static float ClosestDestinationDegrees(this float destinationAngle, float currentAngle)
        {
            // Returns the destination shifted by a full turn when the raw difference exceeds 180
            // degrees, so tweening from 350 to 10 goes to 370 and travels 20 degrees instead of
            // 340.
            var delta = currentAngle - destinationAngle;
            if (delta > 180)
                return destinationAngle + 360;
            return delta < -180 ? destinationAngle - 360 : destinationAngle;
        }
        
        public static float SnapAngle(this float angle, float snapDegrees = 90f)
        {
            // Rounds to the nearest multiple, ties going down: with 90, 44 snaps to 0 and 46 to
            // 90. The remainder is brought into [0, snapDegrees) first, so negative angles round
            // the same way, e.g. -60 snaps to -90.
            var m = (angle % snapDegrees + snapDegrees) % snapDegrees;
            return m <= snapDegrees * 0.5f ? angle - m : angle + snapDegrees - m;
        }
    }

}
