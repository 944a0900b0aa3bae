/*
 * Builds a pinyin question for one card. Display shows the first English meaning on intro and the
 * characters otherwise. GetOptions puts the word's pinyin at the chosen slot and fills the other
 * two slots with different readings of the same capped character count and level. It looks first
 * among the lesson's words, then among other loaded words, then uses a looser top-up. Answering
 * correctly calls the card's pinyin-correct hook.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class QuestionPinyin : QuizQuestion
{
    public QuestionPinyin(Card card) : base(card) { }

    public override WordStats.Category category { get { return WordStats.Category.Pinyin; } }

    public override void Correct() {
        card.PinyinCorrect();
    }

    public override string Display(bool intro) {
        if (intro) {
            return card.word.firstEnglish;
        }
        else {
            return card.word.chinese;
        }
    }

    public override string Translation(bool intro) {
        if (intro) {
            return card.word.chinese + "\n" + card.word.pinyin;
        }
        else {
            return card.word.pinyin + "\n" + card.word.firstEnglish;
        }
    }

    public override string[] GetOptions(int correctAnswer, bool intro) {
        // intro shouldn't matter for pinyin

        var ret = new string[3];

        var word = card.word;
        // Words of three or more characters are matched against three-character words; for
        // example, a four-character word gets distractors from three-character words only.
        var numChars = word.numChars;
        if (numChars > 3)
            numChars = 3;

        var others = LessonScreen.currentWords
                                    .Where(w => w != word && w.numChars == numChars && w.level == word.level && !w.pinyin.Equals(word.pinyin))
                                    .Select(w => w.pinyin)
                                    .Distinct()
                                    .ToList();
        // If we get a list that isn't like, big enough to have distractors, use words outside the lesson
        if (others.Count < 2) {
            // Runs only when the lesson gives fewer than two readings. It skips readings already
            // collected and adds at most two shuffled ones, so others can end up with more than
            // two entries.
            var loadedOthers = DataManager.LoadedWords()
                                   .Where(w => w != word && !others.Contains(w.pinyin) && w.numChars == numChars && word.level == w.level && !w.pinyin.Equals(word.pinyin))
                                   .Select(w => w.pinyin)
                                   .Distinct()
                                   .ToList();
            loadedOthers.Shuffle();
            others.AddRange(loadedOthers.Take(2));
        }
        // A level with too few readings of that length falls back to any other loaded reading.
        if (others.Count < 2) {
            // This last fallback asks only for the missing count and only requires a reading
            // different from the answer's.
            Util.TopUpFromLoadedWords(others, 2 - others.Count, w => !w.pinyin.Equals(word.pinyin), w => w.pinyin);
        }

        others.Shuffle();


        // Records the word and its capped length in the log when fewer than two distractors were
        // found, since the loop below takes two entries from others.
        if(others.Count < 2) {
            var message = string.Empty;
            message += "Others Too Small\n";
            message += "Others Count: " + others.Count + '\n';
            message += "Word: " + word.chinese + '\n';
            message += "numChars: " + numChars + '\n';
            Debug.LogError(message);
        }

        // d advances only on wrong slots, so the first two shuffled readings fill the non-answer
        // slots in order; for example, correctAnswer 1 gives others[0], answer, others[1].
        var d = 0;
        for (var i = 0; i < 3; i++) {
            if (i == correctAnswer) {
                ret[i] = word.pinyin;
            }
            else {
                ret[i] = others[d++];
            }
        }

        return ret;
    }
}
