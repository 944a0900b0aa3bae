/*
 * Builds a tone question for one card. The options are the correct pinyin and two alternates made
 * by PinyinComparer.AlternateTones. Display and Translation mirror the pinyin question. Answering
 * correctly calls the card's tone-correct hook.
 */
using UnityEngine;

public class QuestionTone : QuizQuestion
{

    public QuestionTone(Card card) : base(card) { }

    public override WordStats.Category category { get { return WordStats.Category.Tone; } }

    public override void Correct() {
        card.ToneCorrect();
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
        // Intro shouldn't matter since the final chinese character doesn't change tone
        var ret = new string[3];

        var correctPinyin = card.word.pinyin;
        // The first alternate is built from the correct pinyin with the full character count
        // passed.
        var altPinyin1 = PinyinComparer.AlternateTones(correctPinyin, card.word.numChars);

        // The second alternate starts at random from either the answer or the first alternate,
        // with the count reduced by one but kept at least 1. The loop repeats until it differs
        // from both, so all three options are distinct when it ends.
        var altPinyin2 = PinyinComparer.AlternateTones(Random.Range(0,2) == 0 ? correctPinyin : altPinyin1, Mathf.Max(1,card.word.numChars - 1));
        while(altPinyin2 == correctPinyin || altPinyin2 == altPinyin1) {
            altPinyin2 = PinyinComparer.AlternateTones(Random.Range(0, 2) == 0 ? correctPinyin : altPinyin1, Mathf.Max(1, card.word.numChars - 1));
        }

        // The earlier wrong slot gets altPinyin1 and the later one gets altPinyin2; for example,
        // correctAnswer 0 gives answer, alt1, alt2.
        var firstWrong = true;

        for (int i = 0; i < 3; i++) {
            if (i == correctAnswer) {
                ret[i] = correctPinyin;
            }
            else {
                if (firstWrong) {
                    ret[i] = altPinyin1;
                    firstWrong = false;
                }
                else {
                    ret[i] = altPinyin2;
                }
            }
        }

        return ret;
    }
}
