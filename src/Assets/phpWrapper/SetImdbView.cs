/*
 * Posts a link for one film through PHPWrapper and then chains a second request: Update polls the
 * link request, and once it is done reloads the Model's films and starts updateIMDbRating for the
 * same film, reloading again when that finishes. Show must run before Submit, since Submit does
 * nothing while filmId is -1.
 */
using UnityEngine;
using SA;
using UnityEngine.UI;

public class SetImdbView : MonoBehaviour {
    public InputField txtLink;

    private PHPWrapper php;
    PHPWrapper.AddImdbLinkDesc desc;
    PHPWrapper.updateIMDbRatingDesc updatedesc;
    int filmId = -1;
	// Use this for initialization
	void Start () {
        php = FindObjectOfType<PHPWrapper>();
	}

    public void Show(int filmId)
    {
        this.filmId = filmId;
        GetComponent<SlidingWindow>().Show();
        // Pre-fills the field with the system clipboard so a copied link can be submitted as is.
        txtLink.text = GUIUtility.systemCopyBuffer;
    }

    public void Submit()
    {
        if(filmId != -1)
        {
            desc = new PHPWrapper.AddImdbLinkDesc(filmId, txtLink.text);
            php.AsyncSetImdbLink(desc);
            GetComponent<SlidingWindow>().Hide();
        }
    }
	
	// Update is called once per frame
	void Update () {
        if(desc != null && desc.done)
        {
            desc = null;
            FindObjectOfType<Model>().ReloadFilms();

            updatedesc = new PHPWrapper.updateIMDbRatingDesc(filmId);
            php.updateIMDbRating(updatedesc);
        }

        if (updatedesc != null && updatedesc.done)
        {
            updatedesc = null;
            FindObjectOfType<Model>().ReloadFilms();
        }
    }
}
