/*
 * Loads replacement sounds into dict_downloadedFiles, keyed by the "tag" attribute of each entry
 * in an AudioDetails.xml whose "audioToReplace" value names a wav file. In debug builds, enabling
 * the manager reloads a previously saved XML and its wav files from the Sounds folder under
 * persistentDataPath. StartReplacingAudio stops that local load. StartProcess then deletes the
 * folder, fetches the XML from Soundpath, rebuilds the tag map, scrapes the server's directory
 * listing for wav links and downloads each listed replacement, saving it to disk and reporting
 * progress in replaced_Text. The button stays non-interactable for the whole fetch-and-download
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class AudioReplaceManager : Singleton<AudioReplaceManager>
{
    /// <summary>
    /// Last parsed XML, shared by the local load and the server fetch; ParseAudioDetails does not
    /// clear it, so after a failed server fetch the earlier document is used again.
    /// </summary>
    XDocument audioDetails;
    /// <summary>
    /// Awake appends the product name and a slash, so a productName of "Game" sends every request
    /// to this base plus "Game/".
    /// </summary>
    string Soundpath = "http://audio-server.example/APKs/TestSounds_Unity/";

    public Text replaced_Text;
    public Button replaceAudioButton;

    /// <summary>
    /// Maps each XML "tag" to its "audioToReplace" value, the wav name without extension; when tags
    /// repeat, the first entry read is kept.
    /// </summary>
    public Dictionary<string, string> dict_audioToReplace = new Dictionary<string, string>();
    /// <summary>
    /// Maps a tag to the clip loaded for its replacement; a tag gets at most one clip per run.
    /// </summary>
    public Dictionary<string, AudioClip> dict_downloadedFiles = new Dictionary<string, AudioClip>();

    /// <summary>
    /// Held so StartReplacingAudio can stop the local load before a server fetch rebuilds both
    /// dictionaries.
    /// </summary>
    Coroutine checkForOldDataRoutine;

    void Awake()
    {
        // Keeps the manager and its loaded clips alive across scene loads.
        DontDestroyOnLoad(gameObject);
        Soundpath = Soundpath + Application.productName + "/";
    }

    private void OnEnable()
    {
        // The saved data is only reloaded in debug builds; otherwise the dictionaries stay empty
        // until StartReplacingAudio runs.
        if (Debug.isDebugBuild)
        {
            checkForOldDataRoutine = StartCoroutine(CheckForOldData());
        }
    }

    IEnumerator CheckForOldData()
    {
        DirectoryInfo dirInf = new DirectoryInfo(Application.persistentDataPath + "/Sounds");
        if (!dirInf.Exists)
        {
            dirInf.Create();
        }

        if (FileExist("AudioDetails.xml"))
        {
            var pData = System.IO.File.ReadAllBytes(Application.persistentDataPath + "/Sounds/AudioDetails.xml");
            var parsedData = System.Text.Encoding.UTF8.GetString(pData, 0, pData.Length);

            audioDetails = XDocument.Parse(parsedData);

            if (audioDetails != null)
            {
                var audioFiles = audioDetails.Root.Elements("audio").ToList();
                foreach (var audioFile in audioFiles)
                {
                    // A tag seen again is skipped instead of making Add throw on a duplicate key.
                    if (!dict_audioToReplace.ContainsKey(audioFile.Attribute("tag").Value))
                    {
                        dict_audioToReplace.Add(audioFile.Attribute("tag").Value, audioFile.Attribute("audioToReplace").Value);
                    }
                }
            }
            // Each file is loaded one after another, since the yield waits for every load to
            // finish before starting the next.
            foreach (var item in dict_audioToReplace)
            {
                // Started by name, so StartReplacingAudio can stop a load still in flight.
                yield return StartCoroutine("DownloadAudioFromDataPath", item.Value);
            }
        }
    }

    public void StartReplacingAudio()
    {
        if (checkForOldDataRoutine != null)
        {
            StopCoroutine(checkForOldDataRoutine);
            StopCoroutine("DownloadAudioFromDataPath");
            checkForOldDataRoutine = null;
        }
        StartCoroutine(StartProcess());
    }

    IEnumerator ParseAudioDetails()
    {
        // Fresh dictionaries drop the tags and clips from any earlier load or run.
        dict_audioToReplace = new Dictionary<string, string>();
        dict_downloadedFiles = new Dictionary<string, AudioClip>();
        if (replaced_Text != null)
        {
            replaced_Text.text = "Getting the Audio file ... ";
        }
        DirectoryInfo dirInf = new DirectoryInfo(Application.persistentDataPath + "/Sounds");
        if (dirInf.Exists)
        {
            // Removes the whole folder recursively, including the saved XML and every wav from
            // earlier runs.
            Directory.Delete(Application.persistentDataPath + "/Sounds", true);

        }

        yield return new WaitForEndOfFrame();

        // The folder is recreated before any request, so the writes of the XML and the wav files
        // that follow have a directory to go into.
        dirInf.Create();

        WWW www = new WWW(Soundpath + "AudioDetails.xml");

        yield return www;
        // On a request error the XML is neither parsed nor saved, and the status text later
        // depends only on whether an older document exists.
        if (www.error == null)
        {
            var pData = www.bytes;
            var parsedData = System.Text.Encoding.UTF8.GetString(pData, 0, pData.Length);

            audioDetails = XDocument.Parse(parsedData);

            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/Sounds/AudioDetails.xml", pData);
        }

        if (audioDetails != null)
        {
            var audioFiles = audioDetails.Root.Elements("audio").ToList();
            // A root with no "audio" elements leaves the map empty, so StartDownload finds nothing
            // to fetch.
            if (audioFiles.Count > 0)
            {
                if (replaced_Text != null)
                {
                    replaced_Text.text = "Replaced sounds are : ";
                }

                foreach (var audioFile in audioFiles)
                {
                    if (!dict_audioToReplace.ContainsKey(audioFile.Attribute("tag").Value))
                    {
                        dict_audioToReplace.Add(audioFile.Attribute("tag").Value, audioFile.Attribute("audioToReplace").Value);
                    }
                }
            }
            else
            {
                if (replaced_Text != null)
                {
                    replaced_Text.text = "No sounds available at this moment ... ";
                }
            }
        }
        else
        {
            if (replaced_Text != null)
            {
                replaced_Text.text = "Audio file not found ... ";
            }
        }
    }

    /// <summary>
    /// The order matters: StartDownload filters links by dict_audioToReplace, so parsing has to
    /// finish before the listing is scanned.
    /// </summary>
    IEnumerator StartProcess()
    {
        if (replaceAudioButton != null)
        {
            replaceAudioButton.interactable = false;
        }

        yield return StartCoroutine(ParseAudioDetails());

        yield return StartCoroutine(StartDownload(Soundpath));

        if (replaceAudioButton != null)
        {
            replaceAudioButton.interactable = true;
        }
    }


    /// <summary>
    /// soundName comes from a link in the listing; the file is saved under Sounds only when its
    /// resolved path stays inside that folder, so a name like "../x.wav" is skipped without a
    /// request.
    /// </summary>
    IEnumerator DownloadAudio(string soundName, string path)
    {
        string filePath = Application.persistentDataPath + "/Sounds/" + soundName;
        if (!IsInsideSoundsFolder(filePath))
        {
            yield break;
        }
        WWW www = new WWW(path + soundName);
        yield return www;
        if (www.error == null)
        {
            System.IO.File.WriteAllBytes(filePath, www.bytes);

            // Every ".wav" is stripped before comparing, so "jump_new.wav" matches the value
            // "jump_new"; if several tags share that value, only the first one enumerated gets the
            // clip.
            if (dict_audioToReplace.ContainsValue(soundName.Replace(".wav", string.Empty)))
            {
                var key = dict_audioToReplace.Where(o => o.Value == soundName.Replace(".wav", string.Empty)).FirstOrDefault().Key;

                if (!dict_downloadedFiles.ContainsKey(key))
                {
                    if (replaced_Text != null)
                    {
                        replaced_Text.text += "\n" + key.Replace(".wav", string.Empty) + "-->" + soundName.Replace(".wav", string.Empty);
                    }
                    // Gets a 2D clip with streaming enabled, and the tag and name pair are listed
                    // in the status text beforehand.
                    dict_downloadedFiles.Add(key, www.GetAudioClip(false, true));
                }
            }
        }
        else
        {
            if (replaced_Text != null)
            {
                // A failed file is reported in the text, and the loop in StartDownload moves on to
                // the next link.
                replaced_Text.text += "\n" + www.error + " error " + soundName;
            }
        }

    }

    /// <summary>
    /// Reads the server's directory listing and downloads only the wav links that appear as values
    /// in dict_audioToReplace. The request and read are synchronous, so the frame stalls until the
    /// listing arrives. A listing that cannot be read is reported and nothing is downloaded.
    /// </summary>
    public IEnumerator StartDownload(string url)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        var html = string.Empty;
        try
        {
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                html = reader.ReadToEnd();
            }
        }
        catch (WebException e)
        {
            if (replaced_Text != null)
            {
                replaced_Text.text += "\n" + e.Message + " error " + url;
            }
            yield break;
        }

        // Because the alternation splits the whole pattern, the first branch matches single-quoted
        // href values in an anchor tag and the second matches any double-quoted text in the page.
        var regex = new Regex("<a [^>]*href=(?:'(?<href>.*?)')|(?:\"(?<href>.*?)\")", RegexOptions.IgnoreCase);
        var matches = regex.Matches(html);

        // Yields once after the blocking read, so matching and downloading resume on a later
        // frame.
        yield return new WaitForSeconds(0);

        if (matches.Count > 0)
        {
            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    var fileToDownload = string.Empty;
                    // The check runs on the whole matched text, so any quoted string containing
                    // ".wav" is taken as a file name.
                    if (match.ToString().Contains(".wav"))
                    {
                        // The href group holds the quoted text alone, from either branch.
                        fileToDownload = match.Groups["href"].Value;
                    }
                    if (fileToDownload != string.Empty)
                    {
                        // Only names that equal a replacement value once ".wav" is removed are
                        // fetched; for example "a.wav" is fetched only when some tag maps to "a".
                        if (dict_audioToReplace.ContainsValue(fileToDownload.Replace(".wav", string.Empty)))
                        {
                            // Downloads run one at a time, in the order the links appear in the
                            // listing.
                            yield return StartCoroutine(DownloadAudio(fileToDownload, url));
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Resolves both paths to full form and adds a trailing separator to the base, so a sibling
    /// folder such as "Sounds2" fails the ordinal prefix test.
    /// </summary>
    private static bool IsInsideSoundsFolder(string filePath)
    {
        string baseDir = Path.GetFullPath(Path.Combine(Application.persistentDataPath, "Sounds"));
        if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            baseDir += Path.DirectorySeparatorChar;
        }
        return Path.GetFullPath(filePath).StartsWith(baseDir, System.StringComparison.Ordinal);
    }

    /// <summary>
    /// Looks only inside the Sounds folder under persistentDataPath.
    /// </summary>
    public bool FileExist(string fileName)
    {
        if (File.Exists(Application.persistentDataPath + "/Sounds/" + fileName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Loads a saved wav through a file URL without writing anything or touching the status text;
    /// ".wav" is appended unless the name already contains it, so "jump" becomes "jump.wav".
    /// </summary>
    public IEnumerator DownloadAudioFromDataPath(string fileName)
    {
        fileName = fileName.Contains(".wav") ? fileName : fileName + ".wav";
        if (!IsInsideSoundsFolder(Application.persistentDataPath + "/Sounds/" + fileName))
        {
            yield break;
        }
        WWW www = new WWW("file:///" + Application.persistentDataPath + "/Sounds/" + fileName);
        yield return www;
        if (www.error == null)
        {
            if (dict_audioToReplace.ContainsValue(fileName.Replace(".wav", string.Empty)))
            {
                var key = dict_audioToReplace.Where(o => o.Value == fileName.Replace(".wav", string.Empty)).FirstOrDefault().Key;

                if (!dict_downloadedFiles.ContainsKey(key))
                {
                    dict_downloadedFiles.Add(key, www.GetAudioClip(false, true));
                }
            }
        }
    }

}
