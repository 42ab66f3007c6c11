/*
 * Keeps log events as encrypted JSON lines in a file under the persistent data path and uploads
 * them in one authenticated POST. saveData wraps each event as {type, data} and appends it on a
 * new thread. sendData reads every line on a BackgroundWorker, posts them from a main-thread
 * coroutine and empties the file once the request succeeds. A single-count semaphore guards the
 * file and stays held from the read until the file is emptied or the upload fails. Awake must run
 * before the static calls, since it sets instance, semaphore and file name.
 */
using UnityEngine;
using System.Collections;

using System.IO;

using System.Security.Cryptography;
using System.Text;

using System.Threading;
using System;
using System.ComponentModel;
using System.Collections.Generic;

public class DBManager : MonoBehaviour
{

    /// <summary>
    /// Used by both Encrypt and Decrypt; after a change, lines already in the file no longer
    /// decrypt and reach the JSON parser as their stored text.
    /// </summary>
    private static string key = "KEY_PLACEHOLDER!";

    /// <summary>
    /// saveDbIndex numbers the PlayerPrefs fallback entries, stored as db_0, db_1 and so on, and is
    /// persisted so numbering continues across runs.
    /// </summary>
    private static int saveDbIndex, startDbIndex;

    private static string prefix;

    private static string saveDbIndexStr;
    private static string startDbIndexStr;

    private string fileName;

    private static DBManager instance;

    private static Semaphore semaphore;

    private float sizeLimit;

    private JSONObject content;

    public string serverUrl = "https://data.example/prepareforimpact/prepare_app.php";

    void Awake()
    {
        saveDbIndexStr = "saveDbIndex";
        startDbIndexStr = "startDbIndex";
        saveDbIndex = PlayerPrefs.GetInt(saveDbIndexStr, 0);
        startDbIndex = PlayerPrefs.GetInt(startDbIndexStr, 0);
        prefix = "db_";
        semaphore = new Semaphore(1, 1);
        fileName = Application.persistentDataPath + "/logData.db";
        FileInfo f = new FileInfo(fileName);
        if (!f.Exists)
        {
            Thread thread = new Thread(createFile);
            thread.Start();
        }


        // 10 × 1024² = 10,485,760 bytes.
        sizeLimit = 10 * Mathf.Pow(1024,2);

        instance = this;
        DontDestroyOnLoad(transform.gameObject);
    }

    public static void saveData(string type, JSONObject data)
    {
        JSONObject jsonObject = createJSONObject(type, data);
        // Each call starts its own thread, so concurrent saves are appended in whichever order
        // they obtain the semaphore.
        Thread thread = new Thread(instance.insertDataF);
        thread.Start(jsonObject.ToString());
    }

    private static JSONObject createJSONObject(string type, JSONObject data)
    {
        JSONObject jsonObject = new JSONObject(JSONObject.Type.OBJECT);
        jsonObject.AddField("type", type);
        jsonObject.AddField("data", data);
        return jsonObject;
    }



    void createFile()
    {
		semaphore.WaitOne();
        try
        {
            StreamWriter writer = new StreamWriter(fileName, true);
            writer.Dispose();
			semaphore.Release();
        } catch (Exception e)
        {
			semaphore.Release();
        }
    }

    void insertDataF(object data)
    {
        string toSave = (string)data;
        semaphore.WaitOne();
        try
        {
            FileInfo f = new FileInfo(fileName);
            // A write is allowed while the file is at most the limit, so one line may push it
            // past; later events are dropped until an upload empties the file.
            if (!f.Exists || f.Length <= sizeLimit)
            {
                StreamWriter writer = new StreamWriter(fileName, true);
                string encryptedData = Encrypt(toSave, key);
                writer.WriteLine(encryptedData);
                writer.Dispose();
            }
            semaphore.Release();
        } catch (Exception e)
        {
            semaphore.Release();
            // On failure the unencrypted event goes to PlayerPrefs instead, queued for the main
            // thread because Unity's API is meant to be called there.
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() => insertDataPP(toSave));
        }
    }


    private static void insertDataPP(string data)
    {
        PlayerPrefs.SetString(prefix + saveDbIndex, data);
        saveDbIndex++;
        PlayerPrefs.SetInt(saveDbIndexStr, saveDbIndex);
        PlayerPrefs.Save();
    }

    public static void sendData()
    {
        BackgroundWorker worker = new BackgroundWorker();
        worker.DoWork += instance.getDataFromFile;
        worker.RunWorkerCompleted += instance.endWork;
        worker.RunWorkerAsync();
    }

    private void getDataFromFile(object sender, DoWorkEventArgs e)
    {
        // Not released here: endWork, sendDataRoutine or removeDataFromFile releases it, so no
        // event can be appended between reading and emptying the file and then be lost.
        semaphore.WaitOne();
        content = new JSONObject(JSONObject.Type.OBJECT);
        StreamReader reader = new StreamReader(fileName);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            string decrypted = Decrypt(line, key);
            JSONObject dataJson = new JSONObject(decrypted, -2, false, false);
            // Lines whose parse gives a NULL-typed object are left out of the upload.
            if (dataJson.type != JSONObject.Type.NULL)
            {
                content.Add(dataJson);
            }
        }
        reader.Dispose();
    }

    void endWork(object sender, RunWorkerCompletedEventArgs e)
    {
        // An exception while reading arrives as e.Error; otherwise the coroutine is started
        // through the main-thread queue, where StartCoroutine can run.
        if (e.Error == null && !e.Cancelled)
        {
            DoOnMainThread.ExecuteOnMainThread.Enqueue(() =>
            {
                StartCoroutine(sendDataRoutine());
            });
        } else
        {
            semaphore.Release();
        }
    }

    void removeDataFromFile()
    {
        try
        {
            StreamWriter writer = new StreamWriter(fileName, false);
            writer.Dispose();
            semaphore.Release();
        } catch (Exception e)
        {
            semaphore.Release();
        }

    }

    IEnumerator sendDataRoutine()
    {
        WWWForm form = new WWWForm();
        form.AddField("request", "send");
        form.AddField("data", content.ToString());

        Dictionary<string, string> headers = new Dictionary<string, string>();
        string auth = "Basic " + System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("USERNAME_PLACEHOLDER:PASSWORD_PLACEHOLDER"));
        headers.Add("Authorization", auth);

        byte[] rawData = form.data;
        string url = serverUrl;
        WWW www = new WWW(url, rawData, headers);
        yield return www;
        // On failure the file is kept as it is for the next sendData.
        if (string.IsNullOrEmpty(www.error))
        {
            Thread t1 = new Thread(removeDataFromFile);
            t1.Start();

        } else
        {
            semaphore.Release();
        }

    }

    /// <summary>
    /// TripleDES in ECB mode with PKCS7 padding, keyed by the UTF-8 bytes of the key string and
    /// output as Base64; any failure returns the input unencrypted, so the line is still written.
    /// </summary>
    private string Encrypt(string input, string key)
    {
        try
        {
            byte[] inputArray = UTF8Encoding.UTF8.GetBytes(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        } catch (Exception e)
        {
            return input;
        }
    }

    /// <summary>
    /// Reverses Encrypt; text that is not Base64 or does not decrypt comes back unchanged.
    /// </summary>
    private string Decrypt(string input, string key)
    {
        try
        {
            byte[] inputArray = Convert.FromBase64String(input);
            TripleDESCryptoServiceProvider tripleDES = new TripleDESCryptoServiceProvider();
            tripleDES.Key = UTF8Encoding.UTF8.GetBytes(key);
            tripleDES.Mode = CipherMode.ECB;
            tripleDES.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = tripleDES.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(inputArray, 0, inputArray.Length);
            tripleDES.Clear();
            return UTF8Encoding.UTF8.GetString(resultArray);
        } catch (Exception e)
        {
            return input;
        }
    }


    void OnApplicationPause(bool pauseStatus)
    {
        // On resume, restores the static instance if it has become null.
        if (!pauseStatus && instance == null)
        {
            instance = this;
        }
    }
}
