/*
 * Base for the question components. SentenceTest calls Initialise, which stores the sentence, word
 * and intro flag, targets the audio, resets the panels, feeds all four displays and shows a
 * grammar tip when the sentence has a group. It then hands control to the subclass through Ready.
 * A subclass calls OpenFinished once answered, which locks the answer buttons, enables continue
 * and calls FinishedDisplay. Continue then swaps the test view for results. category tells
 * SentenceTest how to report each answer.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class TestQuestion : MonoBehaviour {

    [SerializeField]
    protected SentenceDisplay chineseDisplay, pinyinDisplayA, englishDisplay, pinyinDisplay;

    [SerializeField]
    protected GameObject question, results, testObj, grammarObj;

    [SerializeField]
    protected Button continueButton;

    [SerializeField]
    protected Text grammarTip;

    [SerializeField]
    protected CanvasGroup buttons;

    [SerializeField]
    protected SentenceTest test;

    [SerializeField]
    protected AudioManager audioManager;

    protected Sentence sentence;
    protected Word word;
    protected bool intro;

    public abstract WordStats.Category category{ get; }

    public void Initialise(Sentence sentence, Word word, bool intro){
        
        this.sentence = sentence;
        this.word = word;
        this.intro = intro;

        audioManager.SetTarget(sentence, SettingsController.autoPlay);
        
        question.SetActive(true);
        results.SetActive(false);

        // Continue stays disabled until OpenFinished, so the player cannot move on before
        // answering.
        continueButton.interactable = false;

        testObj.SetActive(true);

        chineseDisplay.Init(sentence);
        englishDisplay.Init(sentence);
        pinyinDisplay.Init(sentence);
        pinyinDisplayA.Init(sentence);
        
        buttons.interactable = true;

        if(sentence.group != null){
            
            grammarObj.SetActive(true);

            grammarTip.text = sentence.group.tip;
        }else{
            grammarObj.SetActive(false);
        }

        // Called last, so subclasses see the displays and fields already set for this sentence.
        Ready();
    }

    protected abstract void Ready();

    protected void OpenFinished(){
        buttons.interactable = false;
        question.SetActive(false);
        continueButton.interactable = true;
        FinishedDisplay();
    }

    protected abstract void FinishedDisplay();

    public void Continue(){
        results.SetActive(true);
        testObj.SetActive(false);
    }
    

}
