/*
 * Compares span A against span B after rounding all four times to whole numbers (Mathf.Round, so
 * 2.5 rounds to 2), storing earlier, same, later and within flags for each end of A. The
 * properties combine those flags into relations such as fits within, extends beyond and overlap.
 */
using UnityEngine;

public struct TimespanComparisonData
{
	public bool startTimeEarlier;
	public bool startTimeSame;
	public bool startTimeLater;
	public bool startTimeWithinTimespan;

	public bool endTimeEarlier;
	public bool endTimeSame;
	public bool endTimeLater;
	public bool endTimeWithinTimespan;

	public TimespanComparisonData(float startA, float endA, float startB, float endB){
		
		startA = Mathf.Round (startA);
		endA = Mathf.Round (endA);
		startB = Mathf.Round (startB);
		endB = Mathf.Round (endB);

		startTimeEarlier = startA < startB;
		startTimeSame = startA == startB;
		startTimeLater = startA > startB;
		// A's start counts as within B on the half-open range [startB, endB), and its end on
		// (startB, endB], so spans that only touch do not count as within, e.g. A 1–2 and B 2–4.
		startTimeWithinTimespan = startA < endB && startA >= startB;

		endTimeEarlier = endA < endB;
		endTimeSame = endA == endB;
		endTimeLater = endA > endB;
		endTimeWithinTimespan = endA > startB && endA <= endB;


	}

	public bool FitsWithin{
		get{
			return (startTimeLater || startTimeSame) && (endTimeEarlier || endTimeSame);
		}
	}

	public bool ExtendsBeyond{
		get{
			return (startTimeEarlier || startTimeSame) && (endTimeLater || endTimeSame);
		}
	}

	public bool StartsEarlierEndsWithin{
		get{
			return startTimeEarlier && endTimeWithinTimespan;
		}
	}
	public bool StartsWithinEndsLater{
		get{
			return startTimeWithinTimespan && endTimeLater;
		}
	}

	public bool Overlap{
		get{
			// Also true when A starts before B and ends after it, e.g. A 1–5 against B 2–4.
			return startTimeWithinTimespan || endTimeWithinTimespan || (startTimeEarlier && endTimeLater);
		}
	}

	public bool NoOverlap{
		get{
			return !startTimeWithinTimespan && !endTimeWithinTimespan;
		}
	}

}
