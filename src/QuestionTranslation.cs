using System.Linq;
using UnityEngine;

public class QuestionTranslation : QuizQuestion
{

    public QuestionTranslation(Card card) : base(card) { }
    public override WordStats.Category category { get { return WordStats.Category.Translation; } }
    
    public override void Correct() {
        card.TranslationCorrect();
    }

    public override string Display(bool intro) {
        if (intro) {
            return card.word.pinyin;
        }
        else {
            return card.word.chinese;
        }
        
    }
    

    public override string Translation(bool intro) {
        if (intro) {
            return card.word.chinese + "\n" + card.word.firstEnglish;
        }
        else {
            return card.word.pinyin + "\n" + card.word.firstEnglish;
        }
    }

    /// <summary>
    /// Wrong options are first English meanings of other same-level lesson words with different
    /// characters.
    /// </summary>
    public override string[] GetOptions(int correctAnswer, bool intro) {
        // intro shouldn't matter for translation

        var ret = new string[3];

        // At least two such words are needed or others[d++] below throws; duplicate meanings are
        // not removed.
        var others = LessonScreen.currentWords
                                    .Where(m => m != card.word && m.level == card.word.level && m.chinese != card.word.chinese)
                                    .Select(m => m.firstEnglish)
                                    .ToList();
        others.Shuffle();
        // Get options
        var d = 0;
        for (int i = 0; i < 3; i++) {
            if (i == correctAnswer) {
                ret[i] = card.word.firstEnglish;
            }
            else {
                ret[i] = others[d++];
            }
        }
        return ret;
    }
}
