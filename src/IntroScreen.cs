/*
 * Holds four InfoSlides panels. Open closes all of them, and each OpenX method shows one panel
 * without closing the others.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class IntroScreen : MonoBehaviour
{
    [SerializeField]
    private InfoSlides dashboard;

    [SerializeField]
    private InfoSlides learn;

    [SerializeField]
    private InfoSlides quiz;

    [SerializeField]
    private InfoSlides test;
    
    public void Open()
    {
        dashboard.Close();
        learn.Close();
        quiz.Close();
        test.Close();
    }

    public void OpenDashboard()
    {
        dashboard.Open();
    }

    public void OpenLearn()
    {
        learn.Open();
    }
    
    public void OpenQuiz()
    {
        quiz.Open();
    }

    public void OpenTest()
    {
        test.Open();
    }
}
