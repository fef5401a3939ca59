/*
 * Follows the same poll-and-publish flow for a name query with a watchmode; its results also go
 * into Model.FilmsByDate, the list the date query fills.
 */
using UnityEngine;

public class FilmByNameController : MonoBehaviour {
    PHPWrapper php;
    PHPWrapper.GetFilmByNameDesc desc;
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

    public void GetFilmByName(string name, string watchmode)
    {
        desc = new PHPWrapper.GetFilmByNameDesc(name, watchmode);
        php.AsyncGetFilmByName(desc);
    }
}
