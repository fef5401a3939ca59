// Does the host's part that Unity plays for these scripts: builds the scene's objects from the real classes,
// runs the engine's player loop and turns typed commands into the calls that the scene's buttons make.
// Usage: Player SERVER_URL, then one command a line on standard input (the README lists them).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SA;

public class Player
{
    const int Frames = 10;   // enough for a reply chain such as the IMDb link's to be handed on

    static Model model;
    static PHPWrapper php;
    static LoginController login;
    static FilmByDateController byDate;
    static FilmByNameController byName;
    static FilmByRateingController byRating;
    static TestCanvas canvas;
    static SetRatingView ratingView;
    static SetImdbView imdbView;

    static int year = DateTime.Now.Year;
    static int month = DateTime.Now.Month;
    static string name = string.Empty;
    static string watchmode = string.Empty;
    static bool quit;

    /// <summary>
    /// Needs the server URL as the first argument; without one this throws before anything is
    /// built.
    /// </summary>
    public static void Main(string[] args)
    {
        // Every handler is hooked before the first frame runs, so no state change or quit made
        // during a frame is missed.
        BuildScene(args[0]);
        // Application.Quit only raises this event here, so the read loop checks the flag before
        // each line and drops any commands left after escape.
        Application.quitting += () => quit = true;
        model.StateChanged += LoadFilms;
        model.FilmsByDateChanged += PrintFilms;
        // One frame first, so every component's Start has run before Login is called.
        PlayerLoop.Run(1);

        string user, hashPw;
        // An empty user means no stored login; otherwise the stored hash is sent as it is, which
        // is how "remember" logs in at the next start.
        Settings.GetUserLogin(out user, out hashPw);
        if (user != string.Empty)
            login.Login(user, hashPw);
        PlayerLoop.Run(Frames);

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces count as one, and a blank line gives no words and is skipped.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A missing word or a number that won't parse prints its message, and the loop goes on
            // with the next line.
            try
            {
                if (words.Length > 0)
                    Command(words);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    static T Add<T>() where T : MonoBehaviour
    {
        // Each component gets its own GameObject, so deactivating one never hides another.
        return new GameObject().AddComponent<T>();
    }

    public static void BuildScene(string serverUrl)
    {
        model = Add<Model>();
        php = Add<PHPWrapper>();
        // Set before any frame, so it is in place before any Start or Update runs.
        php.serverUrl = serverUrl;
        login = Add<LoginController>();
        byDate = Add<FilmByDateController>();
        byName = Add<FilmByNameController>();
        byRating = Add<FilmByRateingController>();
        Add<ExitOnEscape>();

        canvas = Add<TestCanvas>();
        // Fills every MonoBehaviour field of TestCanvas with a fresh component on its own object;
        // fields of other types are left as they are.
        foreach (var field in typeof(TestCanvas).GetFields().Where(f => f.FieldType.IsSubclassOf(typeof(MonoBehaviour))))
            field.SetValue(canvas, new GameObject().AddComponent(field.FieldType));

        ratingView = Add<SetRatingView>();
        ratingView.gameObject.AddComponent<SlidingWindow>();
        ratingView.TxtRating = ratingView.gameObject.AddComponent<InputField>();
        ratingView.SliderRating = ratingView.gameObject.AddComponent<Slider>();
        // Wired by hand; without this listener the text would not follow the slider.
        ratingView.SliderRating.onValueChanged.AddListener(ratingView.SliderChanged);

        imdbView = Add<SetImdbView>();
        imdbView.gameObject.AddComponent<SlidingWindow>();
        imdbView.txtLink = imdbView.gameObject.AddComponent<InputField>();

        var activator = Add<Activator>();
        // Inactive objects get no Start or Update from PlayerLoop until something sets them
        // active; the Activator is given them for that.
        foreach (var window in new MonoBehaviour[] { ratingView, imdbView })
        {
            window.gameObject.SetActive(false);
            activator.ToActivate.Add(window.gameObject);
        }
    }

    static void Command(string[] words)
    {
        // Any command starting with "by" is refused until logged in.
        if (words[0].StartsWith("by") && model.CurState == Model.State.login)
        {
            Console.WriteLine("log in first");
            return;
        }
        switch (words[0])
        {
            case "login":
                // The password is hashed here, because Login takes the hash. A fourth word other
                // than "remember" is ignored.
                login.Login(words[1], Hash.getHashSha256(words[2]), words.Length > 3 && words[3] == "remember");
                break;
            case "bydate":
                year = int.Parse(words[1]);
                month = int.Parse(words[2]);
                Show(Model.State.GetFilmsByDate);
                break;
            case "byname":
                watchmode = words[1];
                // The name is the rest of the line, joined back with single spaces.
                name = string.Join(" ", words.Skip(2));
                Show(Model.State.GetFilmsByName);
                break;
            case "byrating":
                Show(Model.State.GetFilmsByRating);
                break;
            case "rate":
                int filmId = int.Parse(words[1]);
                // The user's old rating is looked up in FilmsByDate only; a film not listed there
                // passes null.
                var film = model.FilmsByDate.Find(f => f.id == filmId);
                var rating = film == null ? null : film.filmRatings.Find(r => r.username == php.GetMyName());
                ratingView.Show(filmId, rating == null ? (float?)null : rating.value);
                // Show fills the text from the old rating, so the typed value is written after it,
                // and TextChanged carries it to the slider before Submit.
                ratingView.TxtRating.text = words[2];
                ratingView.TextChanged();
                ratingView.Submit();
                break;
            case "imdb":
                // The link reaches the view only through the copy buffer, so it is set before the
                // view is called.
                GUIUtility.systemCopyBuffer = words[2];
                imdbView.Show(int.Parse(words[1]));
                imdbView.Submit();
                break;
            case "canvas":
                Canvas(words);
                // Runs its own frames and prints the reply, so it returns rather than breaking.
                return;
            case "escape":
                // PlayerLoop clears the key at the end of each frame, so escape is held for the
                // first frame of the run below only.
                Input.key = "escape";
                break;
            default:
                Console.WriteLine("unknown command: " + words[0]);
                return;
        }
        PlayerLoop.Run(Frames);
    }

    static void Canvas(string[] words)
    {
        Func<string> result;
        switch (words[1])
        {
            case "login":
                canvas.txt_loginUsername.text = words[2];
                canvas.txt_loginPw.text = words[3];
                canvas.Login();
                result = () => canvas.lbl_loginresult.text;
                break;
            case "bydate":
                canvas.txt_GetFilmByDateYear.text = words[2];
                canvas.txt_GetFilmByDateMonth.text = words[3];
                canvas.GetFilmByDate();
                result = () => canvas.lbl_GetFilmByDate.text;
                break;
            case "add":
                canvas.txt_AddFilmYear.text = words[2];
                canvas.txt_AddFilmMonth.text = words[3];
                // "-" means no rating; any other word must parse as an int.
                canvas.txt_AddFilmWithRating.isOn = words[4] != "-";
                if (canvas.txt_AddFilmWithRating.isOn)
                    canvas.txt_AddFilmRating.value = int.Parse(words[4]);
                canvas.txt_AddFilmName.text = string.Join(" ", words.Skip(5));
                canvas.AddFilm();
                result = () => canvas.lbl_AddFilm.text;
                break;
            case "rate":
                canvas.txt_RateFilmId.text = words[2];
                canvas.txt__RateFilmValue.value = int.Parse(words[3]);
                canvas.RateFilm();
                result = () => canvas.lbl_RateFilm.text;
                break;
            case "sha":
                canvas.txt_SHAClearText.text = string.Join(" ", words.Skip(2));
                canvas.GenerateSHA();
                result = () => canvas.lbl_SHA.text;
                break;
            default:
                Console.WriteLine("unknown canvas command: " + words[1]);
                return;
        }
        // The label is read only after the frames, so the reply shows whatever those frames wrote
        // into it.
        PlayerLoop.Run(Frames);
        Console.WriteLine(result());
    }

    // A screen asked for again is reloaded.
    static void Show(Model.State screen)
    {
        if (model.CurState == screen)
            model.ReloadFilms();
        else
            model.CurState = screen;
    }

    /// <summary>
    /// Runs on every state change; year, month, name and watchmode must already be set, as Command
    /// does before calling Show. The login state loads nothing.
    /// </summary>
    static void LoadFilms()
    {
        Console.WriteLine("state: " + model.CurState);
        switch (model.CurState)
        {
            case Model.State.GetFilmsByDate:
                byDate.GetFilmByDate(year, month);
                break;
            case Model.State.GetFilmsByName:
                byName.GetFilmByName(name, watchmode);
                break;
            case Model.State.GetFilmsByRating:
                byRating.GetFilmByRating();
                break;
        }
    }

    /// <summary>
    /// All three screens' lists arrive through FilmsByDate, as the jobs for name and rating show.
    /// An empty link leaves a trailing space, for example "1 Alien ".
    /// </summary>
    static void PrintFilms()
    {
        Console.WriteLine("films:");
        foreach (var film in model.FilmsByDate)
        {
            Console.WriteLine(film.id + " " + film.name + " " + film.link);
            foreach (var rating in film.filmRatings)
                Console.WriteLine("    " + rating.username + " " + rating.value);
        }
    }
}
