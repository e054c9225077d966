/*
 * Runs the table loaders headless on EngineLoop. Each test resets the engine on a data folder,
 * adds a disabled GameManager, and pumps frames until the loading coroutines report done. One test
 * loads the shipped Resources tables. The others write small tab-separated sheets to a temp folder
 * to check manifest column mapping, dropping of unknown rows, the END row, and the -1 index with
 * an error for a missing sheet. Dispose clears tables and manifest so no test sees another's data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Data
{
    // The data tables load through TableManager as coroutines on the GameManager, as GameManager.LoadTablesAsync runs them.
    public class TableTests : IDisposable
    {
        public void Dispose()
        {
            // Later tests load their own tables.
            TableManager.instance.ClearTable();
            TableManager.instance.ClearManifest();
        }

        /// <summary>
        /// Each call gets its own temporary folder, and tables and manifest are cleared again
        /// before the GameManager is created.
        /// </summary>
        private static GameManager StartGame(string dataFolder)
        {
            EngineLoop.Reset();
            EngineLoop.Init(dataFolder, Path.Combine(Path.GetTempPath(), "t1-data-" + Guid.NewGuid().ToString("N")));
            TableManager.instance.ClearTable();
            TableManager.instance.ClearManifest();
            var gm = new GameObject("GameManager").AddComponent<GameManager>();
            gm.enabled = false; // Awake only: the title mode (Start) is not part of these tests
            return gm;
        }

        /// <summary>
        /// Pumps up to 3000 frames, then fails the test if the condition is still false.
        /// </summary>
        private static void RunUntil(Func<bool> done)
        {
            for (int i = 0; i < 3000 && !done(); i++)
            {
                EngineLoop.RunFrame();
            }
            Assert.True(done(), "did not finish within 3000 frames");
        }

        /// <summary>
        /// Loads the manifest before the table, because a table's columns are looked up through it.
        /// </summary>
        private static IEnumerator Load<T>() where T : Table, new()
        {
            TableManager.instance.LoadManifest(false);
            yield return TableManager.instance.AddTableAsync<T>();
        }

        [Fact]
        public void ShippedTablesLoadAndRowsReadBackById()
        {
            GameManager gm = StartGame(Path.Combine(AppContext.BaseDirectory, "Resources"));
            // What Start and InitGameManager set up before the tables load.
            gm.InitializeRotationManager();
            gm.gameObject.AddComponent<ScreenTouchEffect>();

            // The full loader is run exactly as the game starts it, and the test waits on its
            // loadedTablesAsync flag.
            gm.StartCoroutine(gm.LoadTablesAsync());
            RunUntil(() => gm.loadedTablesAsync);

            // A coroutine exception would be recorded here rather than thrown into the test.
            Assert.Empty(EngineLoop.Exceptions);
            CharacterCreateData archer = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(CharacterClassType.ARCHER);
            Assert.Equal("archer", archer.className);
            Assert.Equal(new List<int> { 201001, 201002, 201003, 201004, 201005, 201006 }, archer.defaultParts);
            Assert.Equal("Yes", TableManager.instance.GetStringData("GameUI_Common_Yes"));
        }

        [Fact]
        public void ManifestOrderPlacesCellsBadRowsAreDroppedAndTheEndRowStopsTheSheet()
        {
            string data = Path.Combine(Path.GetTempPath(), "t1-tables-" + Guid.NewGuid().ToString("N"));
            string tables = Path.Combine(data, "Xmls", "Tables");
            Directory.CreateDirectory(tables);
            // The manifest lists BannerImg, IndexId and ShowShop in that order, so the first cell
            // of a row is the image and the second the index. "diashop" still maps to DiaShop.
            File.WriteAllText(Path.Combine(tables, "DataManifest.txt"), "DataManifest\r\nShopBannerData\tBannerImg\tIndexId\tShowShop\r\nDataManifest END\r\n");
            File.WriteAllText(Path.Combine(tables, "ShopBannerTable.txt"),
                "ShopBannerTable\r\nbanner_a\t7\tdiashop\r\nbanner_b\t9\tEventShop\r\nShopBannerTable END\r\nafter_end\tx\ty\r\n");
            // Shared trailing cells for every character row. "101001|101002" becomes the
            // defaultParts list.
            string parts = "\t1\tTrue\tPHYSICAL\tVoice\tFace\t101001|101002\t70\t50\t40\t60\t50\t1\tInfo\r\n";
            File.WriteAllText(Path.Combine(tables, "CharacterTable.txt"),
                "CharacterTable\r\nWARRIOR\twarrior" + parts + "NOSUCHCLASS\tnobody" + parts + "CharacterTable END\r\nARCHER\tarcher" + parts);
            GameManager gm = StartGame(data);

            gm.StartCoroutine(Load<ShopBannerTable>());
            gm.StartCoroutine(Load<CharacterTable>());
            // Both loads run side by side, and the test waits until both tables are registered.
            RunUntil(() => TableManager.instance.GetTable<ShopBannerTable>() != null && TableManager.instance.GetTable<CharacterTable>() != null);

            List<ShopBannerData> banners = TableManager.instance.GetTable<ShopBannerTable>().GetBannerDataList();
            Assert.Equal(2, banners.Count);
            Assert.Equal(7, banners[0].indexID);
            Assert.Equal(ShopBannerData.ShowShopType.DiaShop, banners[0].Type);
            Assert.Equal("banner_b", banners[1].BannerImage);
            CharacterTable classes = TableManager.instance.GetTable<CharacterTable>();
            Assert.Single(classes.characterCreateDataList);
            Assert.Equal(new List<int> { 101001, 101002 }, classes.GetCharacterCreateData(CharacterClassType.WARRIOR).defaultParts);
            Assert.Empty(EngineLoop.Exceptions);
        }

        [Fact]
        public void MissingColumnIsMinusOneAndMissingSheetIsReported()
        {
            string data = Path.Combine(Path.GetTempPath(), "t1-tables-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "Xmls", "Tables"));
            // IndexId comes before BannerImg and ShowShop is absent, so the expected indices are
            // 0, 1 and -1. The manifest has no END row and still loads.
            File.WriteAllText(Path.Combine(data, "Xmls", "Tables", "DataManifest.txt"), "DataManifest\r\nShopBannerData\tIndexId\tBannerImg\r\n");
            StartGame(data);
            TableManager.instance.LoadManifest(true);

            TableManager.instance.GetDataColumnIndices<ShopBannerDataManifest>(ShopBannerDataManifest.DATA_NAME);
            Assert.Equal(0, ShopBannerDataManifest.IndexId);
            Assert.Equal(-1, ShopBannerDataManifest.ShowShop);
            Assert.Equal(1, ShopBannerDataManifest.BannerImg);

            int errors = EngineLoop.ErrorCount;
            // The tutorial sheet is not in the manifest, so exactly one error is logged and its
            // columns stay at -1.
            TableManager.instance.GetDataColumnIndices<TutorialDialogTableManifest>(TutorialDialogTableManifest.DATA_NAME);
            Assert.Equal(errors + 1, EngineLoop.ErrorCount);
            Assert.Equal(-1, TutorialDialogTableManifest.Group);
        }
    }
}
