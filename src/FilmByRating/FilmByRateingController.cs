/*
 * Requests the server's recommendation list, which takes no parameters, and once done publishes
 * the films through Model.FilmsByDate, the same list the date and name controllers fill.
 */
using UnityEngine;

public class FilmByRateingController : MonoBehaviour {
    PHPWrapper php;
    PHPWrapper.GetFilmByRatingDesc desc;
    Model model;

    // Use this for initialization
    void Start () {
        php = FindObjectOfType<PHPWrapper>();
        model = FindObjectOfType<Model>();
    }

    // Update is called once per frame
    void Update () {
        if (desc != null && desc.done)
        {
            model.FilmsByDate = desc.films;
            desc = null;
        }
    }

    public void GetFilmByRating()
    {
        desc = new PHPWrapper.GetFilmByRatingDesc();
        php.AsyncGetFilmByRating(desc);
    }
}
