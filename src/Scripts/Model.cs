/*
 * Holds the app's current view state and the shared film list, and raises StateChanged or
 * FilmsByDateChanged so views can refresh; controllers write results in, and ReloadFilms lets
 * writers ask listeners to refetch without changing state. The nested Film, FilmRating and User
 * types are the records the server replies are parsed into.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Model : MonoBehaviour {
    [SerializeField]
    private State state;

    public event Action StateChanged;

    [SerializeField]
    private List<Film> filmsByDate = new List<Film>();

    public State CurState
    {
        get
        {
            return this.state;
        }
        set
        {
            // The event fires only on a real change, so setting the same state twice notifies
            // once.
            if (this.state != value)
            {
                this.state = value;
                if (StateChanged != null)
                    StateChanged();
            }
        }
    }

    public event Action FilmsByDateChanged;
    public List<Film> FilmsByDate
    {
        get
        {
            return filmsByDate;
        }
        set
        {
            // Unlike CurState, this fires on every set, even when the same list is assigned.
            filmsByDate = value;
            if (FilmsByDateChanged != null)
                FilmsByDateChanged();
        }
    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    [ContextMenu("UpdateState")]
    void UIUpdateState()
    {
        if (StateChanged != null)
            StateChanged();
    }

    /// <summary>
    /// Re-raises StateChanged with the state unchanged; SetRatingView and SetImdbView call this
    /// after their requests complete.
    /// </summary>
    public void ReloadFilms()
    {
        if (StateChanged != null)
            StateChanged();
    }

    [System.Serializable]
    public class User
    {
        public string name;
        public int id;

        public User(int id, string name)
        {
            this.id = id;
            this.name = name;
        }
    }

    [System.Serializable]
    public class Film
    {
        public string name;
        public int id;
        public string link;
        public List<FilmRating> filmRatings;

        public Film(int id, string name, string link)
        {
            this.id = id;
            this.name = name;
            this.filmRatings = new List<FilmRating>();
            this.link = link;
        }

        public void AddRatingNotNull(FilmRating rating)
        {
            // A rating whose username is empty is dropped, so a film can end up with an empty
            // rating list.
            if(rating.username != string.Empty)
            {
                filmRatings.Add(rating);
            }
        }
        public override bool Equals(object obj)
        {
            // Equality and hash code both use only id, so List.IndexOf finds an earlier Film with
            // the same id even when name or link differ; the reply parsers rely on this to merge
            // rows.
            if (obj is Film == false) return false;
            return Equals(obj as Film);
        }
        public override int GetHashCode()
        {
            return this.id;
        }

        public bool Equals(Film other)
        {
            if (other == null) return false;
            return this.id.Equals(other.id);
        }
    }

    [System.Serializable]
    public class FilmRating
    {
        public string username;
        public float value;

        public FilmRating(string username, float value)
        {
            this.username = username;
            this.value = value;
        }
    }

    public enum State
    {
        login, GetFilmsByDate, GetFilmsByName, GetFilmsByRating
    }
}
