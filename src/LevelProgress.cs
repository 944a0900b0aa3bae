/*
 * Builds one SetDisplay card per set from a prefab, optionally as pages of a HorizontalScrollSnap
 * with a nav dot for each. Refresh rebuilds the cards if needed, initialises each with its index
 * as the level, then scrolls a moment later. The page-change listener lights the matching dot and
 * stores the page in selected, so a later Refresh returns to that page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.Events;

public class LevelProgress : MonoBehaviour
{
    [SerializeField] private SetDisplay prefab;
    [SerializeField] private Transform parent;

    [SerializeField] private NavDot navDot;
    [SerializeField] private Transform navParent;

    [SerializeField] private int numSets = 6;
    [SerializeField] private bool snapEnabled;

    [SerializeField] private HorizontalScrollSnap horizontalScrollSnap;

    private List<SetDisplay> sets;
    private List<NavDot> navDots;
    private int selected = -1;

    public void Refresh()
    {
        InitPrefabs();

        for (int i = 0; i < numSets; i++)
        {
            sets[i].Init(i);
        }

        // Open runs 0.1 s later through Invoke by name, so renaming Open would silently stop the
        // scroll.
        Invoke("Open", 0.1f);
    }

    private void InitPrefabs()
    {
        // The cards are rebuilt only when the list is missing or its count differs from numSets;
        // otherwise the existing cards are reused and only re-initialised.
        if (sets == null || sets.Count != numSets)
        {
            if (sets == null)
                sets = new List<SetDisplay>();
            if (navDots == null)
                navDots = new List<NavDot>();

            foreach (var set in sets)
            {
                // Destroy takes effect at the end of the frame, so each card is detached first to
                // leave the parent's child list at once.
                set.transform.SetParent(null);
                Destroy(set.gameObject);
            }
            sets.Clear();

            foreach (var navDot in navDots)
            {
                Destroy(navDot.gameObject);
            }
            navDots.Clear();

            if (snapEnabled)
            {
                GameObject[] removedObjects;
                horizontalScrollSnap.RemoveAllChildren(out removedObjects);
                // Clearing every listener also removes the nav-dot listener added below, so it
                // isn't registered twice on a rebuild.
                horizontalScrollSnap.OnSelectionPageChangedEvent.RemoveAllListeners();
            }

            for (int i = 0; i < numSets; i++)
            {
                var set = Instantiate(prefab);
                set.transform.SetParent(parent, false);
                set.gameObject.SetActive(true);
                sets.Add(set);

                if (snapEnabled)
                {
                    set.SnapIndex(i);
                    // Each card receives every page change and opens only when the page equals its
                    // own snap index.
                    horizontalScrollSnap.OnSelectionPageChangedEvent.AddListener(set.Snap);
                    horizontalScrollSnap.AddChild(set.gameObject);

                    var navInst = Instantiate(navDot);
                    navInst.transform.SetParent(navParent, false);
                    navInst.gameObject.SetActive(true);
                    navInst.index = i;
                    navDots.Add(navInst);
                }

                
            }

            if (snapEnabled)
            {
                // This is added after the card listeners, so it runs after them on each page
                // change.
                horizontalScrollSnap.OnSelectionPageChangedEvent.AddListener(page =>
                {
                    for (int i = 0; i < navDots.Count; i++)
                    {
                        navDots[i].SetOpen(page == i);
                    }

                    selected = page;
                });
            }
        }
    }

    private void Open()
    {
        if (Controller.currentUser != null && snapEnabled)
        {
            // A stored page is kept if it is in range; otherwise, as on the first call when
            // selected is -1, the user's last level is used.
            selected = selected < 0 || selected >= numSets ? Controller.currentUser.lastLevel : selected;
            horizontalScrollSnap.GoToScreen(selected);
        }
    }
}
