using UnityEngine;

namespace Chronosight
{
    /// <summary>
    /// Conversions shared by the schedule UI, tooltips and recorders. Schedule UI space is 10 units per
    /// engine-time unit; screen positions convert to the 1920-wide reference canvas.
    /// </summary>
    public static class Util
    {
        private const float UI_UNITS_PER_ENGINE_TIME = 10f;
        private const float REFERENCE_SCREEN_WIDTH = 1920f;
        /// <summary>
        /// In the editor the schedule rows start after a 120-unit start element.
        /// </summary>
        private const float EDITOR_SCHEDULE_OFFSET = 120f;

        public static float UISpaceToEngineTime(float x)
        {
            return x / UI_UNITS_PER_ENGINE_TIME;
        }

        public static float EngineTimeToUISpace(float time)
        {
            return time * UI_UNITS_PER_ENGINE_TIME;
        }

        public static float UIScheduleOffsetInEngineTime()
        {
            return GameManager.Mode == GameMode.Editing ? UISpaceToEngineTime(EDITOR_SCHEDULE_OFFSET) : 0f;
        }

        /// <summary>
        /// World clock time (12-hour "h:mm") of an engine time; secondsPerUIUnit is the schedule's
        /// minuteToUIRatio (world seconds per UI unit).
        /// </summary>
        public static string EngineTimeToTimeStamp(Vector2Int levelStart, float engineTime, float secondsPerUIUnit)
        {
            float seconds = EngineTimeToUISpace(engineTime) * secondsPerUIUnit;
            int totalMinutes = levelStart.x * 60 + levelStart.y + Mathf.FloorToInt(seconds / 60f);
            int hour = (totalMinutes / 60) % 24;
            int minute = totalMinutes % 60;
            if (hour > 12) hour -= 12;
            return hour + ":" + minute.ToString("00");
        }

        public static float GetScreenRatio()
        {
            return REFERENCE_SCREEN_WIDTH / Screen.width;
        }

        public static Vector2 ConvertPosition(Vector3 screenPos)
        {
            float ratio = GetScreenRatio();
            return new Vector2(screenPos.x * ratio, screenPos.y * ratio);
        }

        public static Vector2 ConvertPosition(Camera cam, Vector3 worldPos)
        {
            return ConvertPosition((Vector3)RectTransformUtility.WorldToScreenPoint(cam, worldPos));
        }

        /// <summary>
        /// Closest point to p on the segment from a to b.
        /// </summary>
        public static Vector3 ClosestPointOnLine(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float lengthSqr = Vector3.Dot(ab, ab);
            if (lengthSqr == 0f) return a;
            float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSqr);
            return a + ab * t;
        }

        /// <summary>
        /// Positions are packed as thousandths of a unit.
        /// </summary>
        public static Vector3 ShortsToVector3(short x, short y, short z)
        {
            return new Vector3(x / 1000f, y / 1000f, z / 1000f);
        }

        public static short[] LerpShortTriplets(short fromX, short fromY, short fromZ, short toX, short toY, short toZ, float t)
        {
            return new short[]
            {
                (short)Mathf.RoundToInt(Mathf.Lerp(fromX, toX, t)),
                (short)Mathf.RoundToInt(Mathf.Lerp(fromY, toY, t)),
                (short)Mathf.RoundToInt(Mathf.Lerp(fromZ, toZ, t))
            };
        }
    }
}
