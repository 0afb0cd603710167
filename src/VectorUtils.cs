using UnityEngine;

public static class VectorUtils {

	public static bool SegmentsIntersect(Vector2 A, Vector2 B, Vector2 C, Vector2 D) {
		float S, T;
		// Both parameters must lie in 0..1 inclusive, so segments that only touch at an endpoint
		// still count as crossing.
		if(LinesIntersect(A, B, C, D, out S, out T)  && S >= 0.0f && S <= 1.0f && T >= 0.0f && T <= 1.0f) {
			return true;
		}
		return false;
	}

	public static Vector2 LinesIntersectPoint(Vector2 A, Vector2 B, Vector2 C, Vector2 D, out bool valid) {
		float S, T;
		if(LinesIntersect(A, B, C, D, out S, out T)) {
			Vector2 E;
			// The point is A plus S times (B - A). With A=(0,0), B=(2,0) and S=0.5 this gives
			// (1,0).
			E.x = A.x + S * (B.x - A.x);
			E.y = A.y + S * (B.y - A.y);
			valid = true;
			return E;
		}
		// When there is no crossing, the returned zero vector is only a placeholder, so callers
		// must check valid first.
		valid = false;
		return Vector2.zero;
	}

	public static bool LinesIntersect(Vector2 A, Vector2 B, Vector2 C, Vector2 D, out float S, out float T) {
		// Store the values for fast access and easy
		// equations-to-code conversion
		if((A.x == B.x && A.y == B.y) || (C.x == D.x && C.y == D.y)) {
			S = T = 0.0f;
			return false;
		}
		 
		float x1 = A.x, x2 = B.x, x3 = C.x, x4 = D.x;
		float y1 = A.y, y2 = B.y, y3 = C.y, y4 = D.y;
		
		float a = x2 - x1;
		float b = y2 - y1;
		float c = x4 - x3;
		float d = y4 - y3;
		float e = x1 - x3;
		float f = y1 - y3;
		float denom = d * a - c * b;
		// S is the parameter along AB and T along CD. Neither is divided by denom until later.
		S = c * f - d * e;
		T = a * f - b * e;
		
		// The denominator is zero, the lines are parallel
		if(denom == 0.0f) {
			// On one line: S is the point of CD nearest A, measured along AB, and T the same point
			// along CD, so both lie in 0..1 only when the segments overlap.
			if(S == 0.0f || T == 0.0f) {
				float lengthSquared = a * a + b * b;
				float sC = -(e * a + f * b) / lengthSquared;
				float sD = sC + (c * a + d * b) / lengthSquared;
				S = Mathf.Clamp(0.0f, Mathf.Min(sC, sD), Mathf.Max(sC, sD));
				T = (S - sC) / (sD - sC);
				return true;
			}
			return false;
		}
		
		// Return the division of the numerators and the
		// denominator as the line parameters along
		// each of the line segments
		S = S / denom;
		T = T / denom;
		return true;
	}

	public static float Angle(Vector2 vector) {
		Vector2 right = new Vector2(1, 0);
		float angle = Vector2.Angle(vector, right);
		// Vector2.Angle is unsigned (0..180). A positive cross z means the vector points below +x,
		// so (0,-1) becomes 360-90=270.
		if(Vector3.Cross(vector, right).z > 0) angle = 360 - angle;//atan2 of unity is in oposit way
		return angle;
	}

	public static Color RandomColor() {
		// Alpha is random too, so the colour may be almost transparent.
		return new Color(RXRandom.Float(), RXRandom.Float(), RXRandom.Float(), RXRandom.Float());
	}

}
