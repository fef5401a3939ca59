/*
 * Sends every server request as a form POST and turns the plain-text replies into Model records.
 * Each public Async method fills a descriptor with the query path and form fields and starts
 * AsyncPostRequest as a coroutine. That coroutine posts, stores the reply text on the descriptor,
 * runs an optional parser callback and only then sets done, which the calling views poll in
 * Update. A login also captures the session cookie into headerId, which every later request sends,
 * so requests made after a login carry that session.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PHPWrapper : MonoBehaviour {
    /// <summary>
    /// Paths appended to serverUrl; each request sets one of these on its descriptor before
    /// posting.
    /// </summary>
    private const string WWWLOGIN = "/watchlist/queries/login.php";
    private const string WWWGETFILMBYDATE = "/watchlist/queries/getFilmByDate.php";
    private const string WWWGETFILMBYNAME = "/watchlist/queries/getFilmsByName.php";
    private const string WWWGETFILMBYRATEING = "/watchlist/queries/getFilmRecommendation.php";
    private const string WWWRATEFILM = "/watchlist/queries/rateFilm.php";
    private const string WWWADDFILM = "/watchlist/queries/addFilm.php";
    private const string WWWSETIMDBLINK = "/watchlist/queries/setImdbLink.php";
    private const string WWWUPDATEIMDBRATING = "/watchlist/queries/updateIMDbRating.php";

    public string serverUrl = "https://watchlist.example";

    [SerializeField]
    Model.User myUserData;

    /// <summary>
    /// Holds the reply text of whichever request finished most recently, shared across all
    /// requests.
    /// </summary>
    public string answer = string.Empty;

    [SerializeField]
    private List<Model.User> allUsers = new List<Model.User>() ;
    /// <summary>
    /// Header dictionary sent with every request; it stays empty until a login reply sets a cookie.
    /// </summary>
    private Dictionary<string, string> headerId = new Dictionary<string, string>();

    public string GetMyName()
    {
        return myUserData.name;
    }

    // Use this for initialization
    void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	}

    public void AsyncLogin(LoginDesc data)
    {
        // Only the login request asks AsyncPostRequest to capture the session cookie; pw is posted
        // as given, and TestCanvas supplies it as a SHA-256 hex string.
        data.link = WWWLOGIN;
        var fields = new Dictionary<string, string>
        {
            {"user", data.user },
            {"pw", data.pw }
        };

        StartCoroutine(AsyncPostRequest<LoginDesc>(data, fields, LoginCallBack, true));
    }
    IEnumerator LoginCallBack(LoginDesc data)
    {
        // Worked reply: a first line "ok;5;u1;x" gives my user id 5 named u1, and each later line
        // of three fields, such as "7;u2;", adds a user. The loop starts at 1, so the first line
        // is never read as a user. A reply without a newline fails even if it starts with ok, and
        // any failing reply leaves success false and the stored users unchanged.
        string[] lines = data.text.Split('\n');
        if (lines.Length > 1)                   //reply must contain at least: return;myUser\notherUser
        {
            string[] split = lines[0].Split(';');     //first line: return value, my user data
            if (split.Length == 4 && split[0] == "ok")
            {
                // Convert.ToInt32 throws on a non-numeric id.
                myUserData = new Model.User(System.Convert.ToInt32(split[1]), split[2]);

                var tmpUsers = new List<Model.User>();
                for(int i=1; i<lines.Length; i++)
                {
                    split = lines[i].Split(';');
                    if(split.Length == 3)
                    {
                        tmpUsers.Add(new Model.User(System.Convert.ToInt32(split[0]), split[1]));
                    }
                }

                allUsers = tmpUsers;
                data.success = true;
            }
        }

        yield return null;
    }

    public void AsyncGetFilmByDate(GetFilmByDateDesc data)
    {
        Debug.Log(" getfilms: ");
        data.link = WWWGETFILMBYDATE;
        var fields = new Dictionary<string, string>
        {
            {"year", data.year },
            {"month", data.month }
        };


        StartCoroutine(AsyncPostRequest<GetFilmByDateDesc>(data, fields, GetFilmyByDateCallBack));
    }

    IEnumerator GetFilmyByDateCallBack(GetFilmByDateDesc data)
    {
        // Each reply line is one film-rating row with at least seven fields: 0 id, 1 name, 3
        // rating value, 4 username, 5 link; shorter lines, such as a trailing blank one, are
        // skipped. Rows "3;A;x;8.5;u1;L;y" and "3;A;x;7.0;u2;L;y" yield one Film 3 with ratings
        // 8.5 and 7.0, since Film equality is by id.
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            string[] split = line.Split(';');
            if (split.Length >= 7)
            {
                Debug.Log(split[1]);
                Model.Film film = new Model.Film(System.Convert.ToInt32(split[0]), split[1], split[5]);
                // The invariant culture reads a decimal point regardless of device locale; an
                // unparsable value becomes 0.
                Model.FilmRating rating = new Model.FilmRating(split[4], Helper.ToFloat(split[3], System.Globalization.CultureInfo.InvariantCulture));

                int i = data.films.IndexOf(film);
                if (i == -1)     //new film
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else            //existing film
                {
                    data.films[i].AddRatingNotNull(rating);
                } 
            }
        }

        yield return null;
    }

    public void AsyncGetFilmByName(GetFilmByNameDesc data)
    {
        data.link = WWWGETFILMBYNAME;
        var fields = new Dictionary<string, string>
        {
            {"name", data.name },
            {"watchmode", data.watchmode }
        };


        StartCoroutine(AsyncPostRequest<GetFilmByNameDesc>(data, fields, GetFilmyByNameCallBack));
    }

    IEnumerator GetFilmyByNameCallBack(GetFilmByNameDesc data)
    {
        // Uses the same row format and merging as the by-date parser.
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            string[] split = line.Split(';');
            if (split.Length >= 7)
            {
                Debug.Log(split[1]);
                Model.Film film = new Model.Film(System.Convert.ToInt32(split[0]), split[1], split[5]);
                Model.FilmRating rating = new Model.FilmRating(split[4], Helper.ToFloat(split[3], System.Globalization.CultureInfo.InvariantCulture));

                int i = data.films.IndexOf(film);
                if (i == -1)     //new film
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else            //existing film
                {
                    data.films[i].AddRatingNotNull(rating);
                }
            }
        }

        yield return null;
    }

    public void AsyncGetFilmByRating(GetFilmByRatingDesc data)
    { 
        data.link = WWWGETFILMBYRATEING;
        // The request takes no parameters, so the form carries a single field with an empty name
        // and value.
        var fields = new Dictionary<string, string>
        {
            { string.Empty, string.Empty }
        };


        StartCoroutine(AsyncPostRequest<GetFilmByRatingDesc>(data, fields, GetFilmyByRatingCallBack));
    }
    IEnumerator GetFilmyByRatingCallBack(GetFilmByRatingDesc data)
    {
        // Uses the same row format and merging as the by-date parser, logging each raw line first.
        data.films = new List<Model.Film>();
        string[] lines = data.text.Split('\n');
        foreach (string line in lines)
        {
            Debug.Log("CallBack: " + line);
            string[] split = line.Split(';');
            if (split.Length >= 7)
            {
                Debug.Log(split[1]);
                Model.Film film = new Model.Film(System.Convert.ToInt32(split[0]), split[1], split[5]);
                Model.FilmRating rating = new Model.FilmRating(split[4], Helper.ToFloat(split[3], System.Globalization.CultureInfo.InvariantCulture));

                int i = data.films.IndexOf(film);
                if (i == -1)     //new film
                {
                    film.AddRatingNotNull(rating);
                    data.films.Add(film);
                }
                else            //existing film
                {
                    data.films[i].AddRatingNotNull(rating);
                }
            }
        }

        yield return null;
    }

    public void AsyncRateFilm(RateFilmDesc data)
    {
        data.link = WWWRATEFILM; 
        // The invariant culture always formats the value with a decimal point, e.g. 7.5 as "7.5".
        var fields = new Dictionary<string, string>
        {
            {"id", data.id.ToString() },
            {"value", data.value.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        };

        // No callback is passed, so the raw reply lands in desc.text and success stays false.
        StartCoroutine(AsyncPostRequest(data, fields, null));
    }

    public void AsyncSetImdbLink(AddImdbLinkDesc data)
    {
        data.link = WWWSETIMDBLINK;
        var fields = new Dictionary<string, string>
        {
            {"id", data.id.ToString() },
            {"imdb_url", data.imdbLink }
        };

        StartCoroutine(AsyncPostRequest(data, fields, null));
    }

    public void AsyncAddFilm(AddFilmDesc data)
    {
        data.link = WWWADDFILM; 
        var fields = new Dictionary<string, string>
        {
            {"name", data.filmName },
            {"year", data.year },
            {"month", data.month }
        };

        StartCoroutine(AsyncPostRequest(data, fields, AddFilmCallBack));
    }
    IEnumerator AddFilmCallBack(AddFilmDesc data)
    {
        // A successful insert replies with three fields, "ok" first and the new film id third.
        // Without a rating, the add alone counts as success. With one, the same descriptor is
        // pointed at the rate-film path and posted again with the new id, and that inner post
        // overwrites desc.text with the rating reply and sets done itself.
        string[] answer = data.text.Split(';');
        
        if(answer.Length == 3 && answer[0] == "ok")     //Get Insert Id
        {
            if (data.withRating == false)   //if no rating -> success = true
            {
                data.success = true;
            }
            else
            {
                int filmId = System.Convert.ToInt32(answer[2]);
                data.link = WWWRATEFILM;
                var fields = new Dictionary<string, string>
                {
                    {"id", filmId.ToString() },
                    {"value", data.ratingValue.ToString() }
                };
                // Waits for the rating post to finish before success is set.
                yield return StartCoroutine(AsyncPostRequest(data, fields));
                data.success = true;
            }
        }
        
        yield return null;
    }

    public void updateIMDbRating(updateIMDbRatingDesc data)
    {
        data.link = WWWUPDATEIMDBRATING;
        var fields = new Dictionary<string, string>
        {
            {"filmId", data.filmId.ToString() },
        };

        StartCoroutine(AsyncPostRequest(data, fields, null));
    }

    #region Request_Skeleton

    /// <summary>
    /// Order matters here: the form is built, posted with the stored cookie header, and waited on;
    /// the session cookie is captured only when asked; the reply is copied to answer and desc.text;
    /// the callback is awaited; and done is set last, so a poller that sees done also sees the
    /// parsed results.
    /// </summary>
    IEnumerator AsyncPostRequest<T>(T desc, Dictionary<string, string> fields, System.Func<T, IEnumerator> callBack = null, bool getSesssionCookie = false) where T: PhpAsyncDesc
    {
        WWWForm form = new WWWForm();
        foreach (var key in fields.Keys)
        {
            form.AddField(key, fields[key]);
        }

        var postRequest = new WWW(serverUrl + desc.link, form.data, headerId);
        yield return postRequest;

        string setCookie;
        if (getSesssionCookie && postRequest.responseHeaders.TryGetValue("SET-COOKIE", out setCookie))  //conection oriented e.g. Login
        {
            // Takes the third ';' segment of the header and the third '=' piece of that segment:
            // for "a=1; b=2; c=d=V" this sends "LCWSID=V". The old cookie is cleared whenever the
            // header is present, even if no value can be extracted.
            string[] cookie = setCookie.Split(';');

            headerId.Clear();
            if (cookie.Length > 2 && cookie[2].Split('=').Length > 2)
                headerId.Add("Cookie", "LCWSID=" + cookie[2].Split('=')[2]);
        }

        answer = postRequest.text;
        desc.text = postRequest.text;

        if (callBack != null)
            yield return StartCoroutine(callBack(desc));

        desc.done = true;
    }  

    #endregion

    #region Desc
    /// <summary>
    /// Shared request record: the caller creates it, the Async method sets link, and
    /// AsyncPostRequest fills text and then sets done. Only the login and add-film parsers ever set
    /// success. tag is never sent; callers use it to carry their own data.
    /// </summary>
    public class PhpAsyncDesc
    {
        public string link = string.Empty;  //call before start coroutine
        public string text = null;          //will be set when request is finished
        public bool done = false;
        public bool success;                
        public object tag;

    }

    public class LoginDesc: PhpAsyncDesc
    {
        public string user;
        public string pw;

        public LoginDesc(string user, string pw)
        {
            this.user = user;
            this.pw = pw;
        }
    }

    public class GetFilmByDateDesc: PhpAsyncDesc
    {
        public string year;
        public string month;
        /// <summary>
        /// films stays null until the parser runs, so read it only after done.
        /// </summary>
        public List<Model.Film> films;

        public GetFilmByDateDesc(string year, string month)
        {
            this.year = year;
            this.month = month;
        }
    }

    public class GetFilmByNameDesc: PhpAsyncDesc
    {
        public string name;
        public string watchmode;
        public List<Model.Film> films;

        public GetFilmByNameDesc(string name, string watchmode)
        {
            this.name = name;
            this.watchmode = watchmode;
        }
    }

    public class GetFilmByRatingDesc : PhpAsyncDesc
    {
        public List<Model.Film> films;

        public GetFilmByRatingDesc()
        {

        }
    }

    public class RateFilmDesc: PhpAsyncDesc
    {
        public int id;
        public float value;

        public RateFilmDesc(int id, float value)
        {
            this.id = id;
            this.value = value;
        }
    }

    public class AddImdbLinkDesc : PhpAsyncDesc
    {
        public int id;
        public string imdbLink;

        public AddImdbLinkDesc(int id, string imdbLink)
        {
            this.id = id;
            this.imdbLink = imdbLink;
        }
    }

    public class AddFilmDesc: PhpAsyncDesc
    {
        public string filmName;
        public string year;
        public string month;

        public bool withRating;
        public int ratingValue;

        public AddFilmDesc(string filmName, string year, string month, bool withRating, int ratingValue)
        {
            this.filmName = filmName;
            this.year = year;
            this.month = month;
            this.withRating = withRating;
            this.ratingValue = ratingValue;
        }
    }

    public class updateIMDbRatingDesc : PhpAsyncDesc
    {
        public int filmId;

        public updateIMDbRatingDesc(int filmId)
        {
            this.filmId = filmId;
        }
    }

    #endregion
}
