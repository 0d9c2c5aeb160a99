// Stand-in for the UI Extensions HorizontalScrollSnap: a row of pages with a current page; no scrolling is
// animated, the page changes at once.
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class HorizontalScrollSnap : MonoBehaviour
    {
        public GameObject[] pages;
        public int _currentPage;
        public UnityEvent OnSelectionPageChangedEvent = new UnityEvent();

        // Sets the page without raising the event.
        public int CurrentPage { get { return _currentPage; } set { _currentPage = Clamp(value); } }

        public void GoToScreen(int screenIndex) { ChangePage(screenIndex); }

        public void ChangePage(int page)
        {
            page = Clamp(page);
            if (page == _currentPage) return;
            _currentPage = page;
            OnSelectionPageChangedEvent.Invoke();
        }

        int Clamp(int page) { return Mathf.Clamp(page, 0, Mathf.Max(0, pages.Length - 1)); }
    }
}
