/*
 * On Awake, fills the save's empty skin, racket and ball arrays from cloud sheet rows, then
 * initializes the shop. Sheet names start as constants and are replaced by SheetsManager's list
 * when it exists. Each array is filled only while it is empty, so saved progress is never
 * overwritten. Free items start as Used and priced ones as Lock.
 */
using UnityEngine;

public class SaveManagerDataReader : MonoBehaviour
{
    public ShopController shopController;
    
    private string SkinsSheet = "skins";
    private string RacketsSheet = "rackets";
    private string BallsSheet = "balls";
    
    private void Awake()
    {
        // Without a SheetsManager or list, the default sheet names stay in use.
        if (SheetsManager.Instance && SheetsManager.Instance.sheetsList)
        {
            this.SkinsSheet = SheetsManager.Instance.sheetsList.SkinsSheet;
            this.RacketsSheet = SheetsManager.Instance.sheetsList.RacketsSheet;
            this.BallsSheet = SheetsManager.Instance.sheetsList.BallsSheet;
        }

        // ReadData runs only here, so the shop is initialized only when save data exists at Awake.
        if (SaveManager.Instance && SaveManager.Instance.saveCell != null)
            ReadData();
    }

    private void ReadData()
    {
        if (SaveManager.Instance.saveCell == null)
        {
            return;
        }
    
        // A non-empty array means items were already seeded or loaded from file, so the sheet is
        // skipped; the array itself must not be null.
        if (SaveManager.Instance.saveCell.skins.Length == 0)
        {
            var skins = CloudSheetsManager.ReadSheet<SkinCloudData>(RandomIDsChunk.CloudBalanceId, SkinsSheet);
        
            if (skins != null && skins.Length > 0)
            {
                // Only the first free skin of each gender becomes Used. With prices 0,0,100 and
                // genders 0,0,1: index 0 is Used, index 1 keeps SkinData's default state, and
                // index 2 is Lock.
                var indexMaleFree = -1;
                var indexFemaleFree = -1;
            
                SaveManager.Instance.saveCell.skins = new SkinData[skins.Length];

                for (int i = 0; i < skins.Length; i++)
                {
                    var skinData = new SkinData();
                
                    skinData.name = skins[i].name;
                    skinData.price = skins[i].price;
                    skinData.gender = skins[i].gender;

                    if (skinData.price == 0)
                    {
                        if (skinData.gender == 0 && indexMaleFree == -1)
                        {
                            skinData.state = RacketData.State.Used;
                            indexMaleFree = i;
                        }
                        else if (skinData.gender == 1 && indexFemaleFree == -1)
                        {
                            skinData.state = RacketData.State.Used;
                            indexFemaleFree = i;
                        }
                    }
                    else
                    {
                        skinData.state = RacketData.State.Lock;
                    }

                    SaveManager.Instance.saveCell.skins[i] = skinData;
                }
            }
        }

        if (SaveManager.Instance.saveCell.rackets.Length == 0)
        {
            // The variable name skins is reused here for racket rows.
            var skins = CloudSheetsManager.ReadSheet<RacketCloudData>(RandomIDsChunk.CloudBalanceId, RacketsSheet);
        
            if (skins != null && skins.Length > 0)
            {
                SaveManager.Instance.saveCell.rackets = new RacketData[skins.Length];

                for (int i = 0; i < skins.Length; i++)
                {
                    var racketData = new RacketData();

                    racketData.name = skins[i].name;
                    racketData.price = skins[i].price;
                    // Unlike skins, every free racket starts Used, not just the first.
                    racketData.state = racketData.price == 0
                        ? RacketData.State.Used
                        : RacketData.State.Lock;
                    
                    SaveManager.Instance.saveCell.rackets[i] = racketData;
                }
            }
        }

        if (SaveManager.Instance.saveCell.balls.Length == 0)
        {
            var skins = CloudSheetsManager.ReadSheet<BallCloudData>(RandomIDsChunk.CloudBalanceId, BallsSheet);
        
            if (skins != null && skins.Length > 0)
            {
                SaveManager.Instance.saveCell.balls = new BallData[skins.Length];

                for (int i = 0; i < skins.Length; i++)
                {
                    var ballData = new BallData();

                    ballData.name = skins[i].name;
                    ballData.price = skins[i].price;
                    ballData.state = ballData.price == 0
                        ? RacketData.State.Used
                        : RacketData.State.Lock;
                    
                    SaveManager.Instance.saveCell.balls[i] = ballData;
                }
            }
        }

        // Runs after seeding so the shop sees the filled arrays; it also runs when the sheets
        // return nothing.
        if (shopController != null)
        {
            shopController.Initialize();
        }
    }
}
