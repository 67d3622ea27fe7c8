/*
 * Removes trailing digit characters from a string.
 */
namespace Alrato.DiG.CAD.Main.Utils;

internal static class CharUtils {
    public static string TrimEndDigit(this string value) {
        var finalIndex = value.Length - 1;
        // Scans from the end to the last non-digit: "Room12" stops at index 3 and returns "Room".
        // An all-digit or empty string never breaks, so it comes back unchanged.
        for (int i = value.Length - 1; 0 <= i; i--) {
            if (!char.IsDigit(value[i])) {
                finalIndex = i;
                break;
            }
        }
        if (finalIndex == value.Length - 1)
            return value;

        return value.Substring(0, finalIndex + 1);
    }
}
