using UnityEngine;
using System.Collections.Generic;

public class WordWrap {

    /// <summary>
    /// State is static and shared, so WrapText cannot run twice at the same time.
    /// </summary>
    static float widthRatio = 0;
    static string before = string.Empty;
    static int splitPos;
    /// <summary>
    /// Cap on loop passes, one line per pass, so odd input cannot loop forever.
    /// </summary>
    static int bombOutAt = 200;

    public static string WrapText(string input, TextMesh textMesh, Collider fitWithin, bool overflow, bool indentFirstLines,
        TextMesh testText) {
        int numLines = 0;
        return WrapText(input, textMesh, fitWithin, overflow, indentFirstLines, testText, out numLines);
    }

    public static string WrapText(string input, TextMesh textMesh, Collider fitWithin, bool overflow, bool indentFirstLines,
        TextMesh testText, out int numLines) {

        numLines = 0;

        before = string.Empty;
        int splitCount = 0;
        int c = 0;

        string NEWLINE_REPLACEMENT = "\n";

        while (input.Length > 0) {
            if (c++ >= bombOutAt) break;

            // Without overflow, once the mesh is taller than the box the text laid out so far is
            // kept and the unplaced remainder is returned to the caller.
            if (!overflow && textMesh.renderer.bounds.size.y > fitWithin.bounds.size.y) {
                // if the text is already too big no new text can be added
                textMesh.text = before;
                return input;
            }

            if (indentFirstLines && splitCount < 2)
                input = "\t\t  " + input;

            TextMesh test = testText;
            if (testText == null) {
                test = GUIController.me.wrapTestText;
            }

            // A newline ends its line early: only the text before it is measured and placed.
            int newlinePos = input.IndexOf(NEWLINE_REPLACEMENT);
            string line = newlinePos != -1 ? input.Substring(0, newlinePos) : input;

            test.text = line;

            widthRatio = fitWithin.bounds.size.x / test.renderer.bounds.size.x;

            // A line with no space can't be broken: it is placed whole, like a fitting one.
            if (widthRatio < 1.0f && line.IndexOf(' ') != -1) {
                // First guess at the break: the last space before the fraction of characters that
                // fits, e.g. ratio 0.5 on 40 characters looks back from index 20.
                splitPos = line.LastIndexOf(' ', (int)(widthRatio * line.Length)) + 1;
                // A word wider than the box, with no space before the guess, keeps a line of its own.
                if (splitPos == 0)
                    splitPos = line.IndexOf(' ') + 1;
                string section = line.Substring(0, splitPos);
                test.text = section;
                // make sure we didn't split in the middle of a word
                if (test.renderer.bounds.size.x > fitWithin.bounds.size.x && section.LastIndexOf(' ', section.Length - 2) != -1) {
                    // If the guessed line still overflows, it backs up one more word.
                    splitPos = section.LastIndexOf(' ', section.Length - 2) + 1;
                    section = section.Substring(0, splitPos);
                }

                before += section + "\n";
                input = input.Substring(splitPos, input.Length - splitPos);
            }
            else if (newlinePos != -1) {
                before += line + "\n";
                input = input.Substring(newlinePos + NEWLINE_REPLACEMENT.Length);
            }
            else {
                textMesh.text = before + input;
                break;
            }

            textMesh.text = before + input;
            splitCount++;
            numLines = splitCount;

            if (c == bombOutAt - 1) {
                Debug.LogWarning("WordWrapper hit bombOutAt! Something is very wrong.");
            }
        }

        // An empty return means all input was placed.
        return string.Empty;
    }

    public static string WrapText(string input, TextMesh textMesh, Collider fitWithin, bool overflow, bool indentFirstLines) {
        return WrapText(input, textMesh, fitWithin, overflow, indentFirstLines, null);
    }

    public static string WrapText(string input, TextMesh textMesh, Collider fitWithin) {
        return WrapText(input, textMesh, fitWithin, false, false, null);
    }

    /// <summary>
    /// Wraps a text exactly. Returns number of lines. 
    /// </summary>
    /// <param name="input">Input.</param>
    /// <param name="tM">Text Mesh</param>
    /// <param name="fitWithin">fit within.</param>
    public static int WrapTextExact(string input, TextMesh tM, Collider fitWithin, TextMesh test = null) {
        if (test == null) {
            test = GUIController.me.wrapTestText;
        }
        test.text = input;
        // The test mesh and target mesh are both cleared; the test mesh carries the line being
        // built.
        test.text = tM.text = string.Empty;
        int lines = 0;

        string[] words = input.Split(' ');

        bool firstTime = true;

        // test out one word at a time
        foreach (string s in words) {
            // record the last round
            string cache = test.text;

            if (!firstTime) {
                // add a space on this round
                test.text += " ";
            }

            test.text += s; // add a word to test

            firstTime = false;

            // When a word makes the line too wide, the line without it is committed and the word
            // starts the next line; a word wider than the box stays on a line of its own.
            if (test.renderer.bounds.size.x > fitWithin.bounds.size.x) {
                // we've gone too far, add the last round to the real text
                if (tM.text.Length > 0) {
                    lines++;
                    tM.text += "\n";
                }

                tM.text += cache;
                // put the not-added word in the test
                test.text = s;
            }
        }

        if (test.text.Length > 0) {
            if (tM.text.Length > 0) {
                lines++;
                tM.text += "\n";
            }
            // add whatever's left in the test (should just be one word really)
            tM.text += test.text;
        }

        // Counts line breaks, so one line returns 0.
        return lines;
    }
}
