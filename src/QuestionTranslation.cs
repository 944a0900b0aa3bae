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
    /// characters, topped up from the other loaded words when the lesson has too few.
    /// </summary>
    public override string[] GetOptions(int correctAnswer, bool intro) {
        // intro shouldn't matter for translation

        var ret = new string[3];

        // Meanings are distinct and differ from the answer's; a lesson with fewer than two falls
        // back to the other loaded words.
        var others = LessonScreen.currentWords
                                    .Where(m => m != card.word && m.level == card.word.level && m.chinese != card.word.chinese && m.firstEnglish != card.word.firstEnglish)
                                    .Select(m => m.firstEnglish)
                                    .Distinct()
                                    .ToList();
        if (others.Count < 2) {
            Util.TopUpFromLoadedWords(others, 2 - others.Count, m => m.chinese != card.word.chinese && m.firstEnglish != card.word.firstEnglish, m => m.firstEnglish);
        }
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
