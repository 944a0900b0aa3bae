/*
 * Enables the revision toggle and shows a count badge only when the current user has at least five
 * revision words. BeginRevision starts the lesson through the dashboard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Revision : MonoBehaviour
{
    [SerializeField] private Toggle revisionToggle;
    
    [SerializeField] private GameObject notificationObject;
    [SerializeField] private Text revisionWordsWaiting;
    [SerializeField] private Text revisionNotificationCounter;

    [SerializeField] private Dashboard dashboard;

    public void Refresh()
    {
        IEnumerable<int> revisionList = Controller.currentUser.RevisionWords();

        // Four words or fewer hides the badge and disables the toggle, and the counts are not
        // written.
        if (revisionList.Count() >= 5)
        {
            revisionWordsWaiting.text = revisionList.Count().ToString();
            revisionNotificationCounter.text = revisionList.Count().ToString();
            notificationObject.SetActive(true);
            revisionToggle.interactable = true;
        }
        else
        {
            notificationObject.SetActive(false);
            revisionToggle.interactable = false;
        }
    }

    public void BeginRevision()
    {
        // StartLesson gets -1 here, where SetDisplay passes a level index from 0 to 6.
        dashboard.StartLesson(-1);
    }
}
