/*
 * Shows a loading panel and a text log while two asynchronous loads report back. The panel hides
 * only after both the RandomIDsChunk callback and the CloudSheetsManager callback for bookId have
 * arrived, in either order. Rows of the characters sheet are read into CharInfo and listed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class test : MonoBehaviour
{
    /// <summary>
    /// Row type that ReadSheet fills for the characters sheet.
    /// </summary>
    [System.Serializable]
	public class CharInfo
	{
		public string name;
		public int age;
		public float health;
	}

	[SerializeField]
	private GameObject loadingPanel;
	[SerializeField]
	private Text charText;
	[SerializeField]
	private string bookId;
	private bool adsLoaded;
	private bool balanceLoaded;

	void Start()
	{
		charText.text = "Загрузка данных..\n";
	}

    void OnEnable()
    {
		loadingPanel.SetActive(true);
        // Registered in OnEnable and removed in OnDisable, so a disabled object receives no
        // callbacks.
        RandomIDsChunk.AddOnLoadListener(OnAdsLoad);
        CloudSheetsManager.AddOnLoadListener(OnLoad);
    }

    void OnDisable()
    {
        RandomIDsChunk.RemoveOnLoadListener(OnAdsLoad);
        CloudSheetsManager.RemoveOnLoadListener(OnLoad);
    }

	void OnAdsLoad(bool ok)
	{
		charText.text += ok ? "Загружены данные по Crosspromo и Youtube\n" : "Не загружены данные по Crosspromo и Youtube\n";
		adsLoaded = true;
		// The panel closes here only if the balance has already loaded.
		if (balanceLoaded)
			loadingPanel.SetActive(false);
	}

	void OnLoad(string id, bool success)
	{
		// Load callbacks for any other id are ignored.
		if (id == bookId)
		{
			var data = CloudSheetsManager.ReadSheet<CharInfo>(id, "characters");

			if (data != null)
			{
				// The success flag only chooses the cloud or file message; the rows are listed in
				// both cases.
				charText.text += success ? "Облако доступно\nЗагружены данные из <b>облака</b>\n" : "<color=red>Облако недоступно</color>\nЗагружены данные из <b>файла</b>\n";

				for (int i = 0; i < data.Length; i++)
				{
					charText.text += $"{i} - {data[i].name} ({data[i].age}) <color=red>{data[i].health}</color>\n";
				}
			}
			else
			{
				charText.text += success ? "Облако доступно\nДанных нет\n" : "<color=red>Облако недоступно</color>\nДанных в файле нет\n";
			}

			balanceLoaded = true;
			if (adsLoaded)
				loadingPanel.SetActive(false);
		}
	}

    public void Restart()
	{
		loadingPanel.SetActive(true);
		// Shows the panel, then reloads the scene at build index 0.
		SceneManager.LoadScene(0);
	}

	public void Reward()
	{
		charText.text = "Reward\n";
	}
  
}
