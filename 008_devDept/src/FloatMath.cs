/*
 * Float helpers for tolerance comparisons, conversions between angle units (turns, degrees,
 * radians, gradians), clamping, interpolation, easing curves, wrapping into ranges and a 2D
 * Gaussian. Most methods stand alone. NearlyEquals builds on IsNearZero, and the float Wrap uses
 * NearlyEquals to detect an empty range.
 */
using System;

internal static class FloatMath {
	
	/// <summary>
	/// First accepts an absolute difference below 1e-6. Otherwise it reads the raw IEEE bits as
	/// ints and accepts values at most 4 representable floats apart; for example, 1f and the next
	/// float above it differ by 1 in their bits.
	/// </summary>
	public static unsafe bool NearlyEquals(float left, float right) {
        if (IsNearZero(left - right)) {
            return true;
        }
        int leftBits = *(int*)(&left);
        int rightBits = *(int*)(&right);
        // Bit patterns of opposite sign are not ordered comparably, so such values count as
        // unequal unless the absolute check already passed.
        if (leftBits < 0 != rightBits < 0) {
            return false;
        }
        int distance = System.Math.Abs(leftBits - rightBits);
        return distance <= 4;
    }
	
    public static bool IsNearZero(float value) {
        return System.Math.Abs(value) < 1E-06f;
    }

    public static bool IsNearOne(float value) {
        return IsNearZero(value - 1f);
    }


    public static bool WithinTolerance(float value, float target, float tolerance) {
        float difference = value - target;
        // Both ends are inclusive: a difference exactly equal to tolerance passes.
        return 0f - tolerance <= difference && difference <= tolerance;
    }

    public static float TurnsToDegrees(float value) {
        return value * 360f;
    }

    public static float TurnsToRadians(float value) {
        return value * (float)Math.PI * 2f;
    }

    public static float TurnsToGradians(float value) {
        return value * 400f;
    }

    public static float DegreesToTurns(float value) {
        return value / 360f;
    }

    public static float DegreesToRadians(float value) {
        return value * ((float)Math.PI / 180f);
    }

    public static float RadiansToTurns(float value) {
        return value / ((float)Math.PI * 2f);
    }

    public static float RadiansToGradians(float value) {
        return value * (200f / (float)Math.PI);
    }

    public static float GradiansToTurns(float value) {
        return value / 400f;
    }

    public static float ScaleByPointNine(float value) {
        return value * 0.9f;
    }

    public static float GradiansToRadians(float value) {
        // The factor is π/200, the same ratio RadiansToGradians inverts.
        return value * 0.015707964f;
    }

    public static float RadiansToDegrees(float value) {
        return value * (180f / (float)Math.PI);
    }

    public static float Clamp(float value, float min, float max) {
        if (value < min) {
            return min;
        }
        if (value > max) {
            return max;
        }
        return value;
    }

    public static int Clamp(int value, int min, int max) {
        if (value < min) {
            return min;
        }
        if (value > max) {
            return max;
        }
        return value;
    }

    public static double Lerp(double from, double to, double amount) {
        return (1.0 - amount) * from + amount * to;
    }

    public static float Lerp(float from, float to, float amount) {
        return (1f - amount) * from + amount * to;
    }

    /// <summary>
    /// The cast truncates the float result; Lerp(0, 255, 0.5f) gives 127.5, which becomes 127.
    /// </summary>
    public static byte Lerp(byte from, byte to, float amount) {
        return (byte)Lerp((float)from, (float)to, amount);
    }

    /// <summary>
    /// Clamps x to [0, 1] and returns 3x² − 2x³; x = 0.25 gives 0.15625 and x = 0.5 gives 0.5.
    /// </summary>
    public static float SmoothStep(float x) {
        if (x <= 0f) {
            return 0f;
        }
        if (x >= 1f) {
            return 1f;
        }
        return x * x * (3f - 2f * x);
    }

    /// <summary>
    /// Evaluates 6x⁵ − 15x⁴ + 10x³, which is flat in both slope and curvature at 0 and 1.
    /// </summary>
    public static float SmootherStep(float x) {
        if (x <= 0f) {
            return 0f;
        }
        if (x >= 1f) {
            return 1f;
        }
        return x * x * x * (x * (x * 6f - 15f) + 10f);
    }

    public static float FloatRemainder(float value, float divisor) {
        // A zero divisor returns value unchanged instead of NaN. Float % keeps the dividend's
        // sign, so WrapAngle(-1) stays -1.
        if (divisor == 0f) {
            return value;
        }
        return value % divisor;
    }

    public static float WrapAngle(float angle) {
        return FloatRemainder(angle, (float)Math.PI * 2f);
    }

    public static int Wrap(int value, int min, int max) {
        if (min > max) {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984717299), min, max), ResourceStrings.GetString(984717241));
        }
        // The range is inclusive, so it counts max − min + 1 values: Wrap(12, 0, 9) gives 12 % 10
        // = 2.
        int range = max - min + 1;
        if (value < min) {
            // Raises value to at least min so the % below never sees a negative operand. For
            // Wrap(-1, 0, 9): -1 + 10·(1/10 + 1) = 9, then 9 % 10 = 9.
            value += range * ((min - value) / range + 1);
        }
        return min + (value - min) % range;
    }

    public static float Wrap(float value, float min, float max) {
        // Equal bounds would make span zero and the division below undefined.
        if (NearlyEquals(min, max)) {
            return min;
        }
        double lower = min;
        double upper = max;
        double current = value;
        if (lower > upper) {
            throw new ArgumentException(string.Format(ResourceStrings.GetString(984717299), min, max), ResourceStrings.GetString(984717234));
        }
        double span = upper - lower;
        // This is floor-based wrapping into [min, max) in double precision. Value 370 with bounds
        // 0 and 360 gives 370 − 360·floor(370/360) = 10.
        return (float)(lower + (current - lower) - span * Math.Floor((current - lower) / span));
    }

    public static float Gaussian2D(float amplitude, float x, float y, float centerX, float centerY, float sigmaX, float sigmaY) {
        return (float)Gaussian2D((double)amplitude, (double)x, (double)y, (double)centerX, (double)centerY, (double)sigmaX, (double)sigmaY);
    }

    public static double Gaussian2D(double amplitude, double x, double y, double centerX, double centerY, double sigmaX, double sigmaY) {
        double dx = x - centerX;
        double dy = y - centerY;
        // At the center both terms are zero, so the result is exactly amplitude.
        double termX = dx * dx / (2.0 * sigmaX * sigmaX);
        double termY = dy * dy / (2.0 * sigmaY * sigmaY);
        return amplitude * Math.Exp(0.0 - (termX + termY));
    }
}
