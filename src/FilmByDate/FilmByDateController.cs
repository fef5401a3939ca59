/*
 * Sends a film query by year and month and, polling each frame, hands the parsed list to
 * Model.FilmsByDate, which raises FilmsByDateChanged; a new call replaces any pending request,
 * whose result is then dropped.
 */
using UnityEngine;

public class FilmByDateController : MonoBehaviour {
    PHPWrapper php;
    PHPWrapper.GetFilmByDateDesc desc;
    Model model;

    void Start()
    {
        php = FindObjectOfType<PHPWrapper>();
        model = FindObjectOfType<Model>();
    }

    void Update()
    {
        if (desc != null && desc.done)
        {
            model.FilmsByDate = desc.films;
            desc = null;
        }
    }

    public void GetFilmByDate(int year, int month)
    {
        desc = new PHPWrapper.GetFilmByDateDesc(year.ToString(), month.ToString());
        php.AsyncGetFilmByDate(desc);
    }
}
