/*
 * Chooses which hero model and which body, parts, glowing-parts and skin objects are shown, from
 * the inspector-filled skins table, and assigns each its material. Ownership is kept as Skin
 * records in the stored GameState. Price, name and availability come from a design-data table that
 * numbers skins and variations from 1. A per-variation watched flag is kept in PlayerPrefs, and a
 * variation counts as new when it is available, not owned and not watched. Awake publishes
 * Instance and Start applies the saved selection.
 */
using StoreData;
using UnityEngine;

public class SkinsManager : MonoBehaviour
{
    public const int SKINS_COUNT = 2;
    public const int VARIATIONS_COUNT = 3;

    public static SkinsManager Instance;

    /// <summary>
    /// Null until the first ApplySkin, so the first call only activates a hero and has nothing to
    /// hide.
    /// </summary>
    private GameObject currentHero;
    /// <summary>
    /// These four must be assigned in the inspector, because ApplySkin deactivates them without a
    /// null check on the first swap.
    /// </summary>
    [SerializeField]
    private GameObject currentBody;
    [SerializeField]
    private GameObject currentParts;
    [SerializeField]
    private GameObject currentSkin;
    [SerializeField]
    private GameObject currentGlowingParts;

    [System.Serializable]
    public class SkinVariation
    {
        public GameObject Body;
        public Material BodyMaterial;
        public GameObject Parts;
        public Material PartsMaterial;
        public GameObject GlowingParts;
        public Material GlowingPartsMaterial;
        public GameObject SkinObject;
        public Material SkinMaterial;
        public Sprite Icon;
    }

    [System.Serializable]
    public class HeroSkin
    {
        public GameObject Hero;

        public SkinVariation[] Variations;
    }

    public HeroSkin[] skins;

    public void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>();
        var skin        = gameState.CurrentSkin;
        var variation   = gameState.CurrentSkinVariation;
        ApplySkin(skin, variation);
    }

    public void ApplySkin(int skin, int variation)
    {
        // An index past the end falls back to 0: with two skins, skin 5 becomes skin 0, and
        // variation is then checked against that skin's count.
        if (skin >= GetSkinCount())
        {
            skin = 0;
        }
        if (variation >= GetVariationCount(skin))
        {
            variation = 0;
        }

        var skinData            = this.skins[skin];
        var skinVariationData   = this.skins[skin].Variations[variation];

        if (currentHero != skinData.Hero)
        {
            if (currentHero != null)
            {
                currentHero.SetActive(false);
            }

            this.currentHero = skinData.Hero;
            this.currentHero.SetActive(true);

            // The player controller is told only when the hero object itself changes, not when
            // just a variation is swapped.
            GameFramework.PlayerController.Instance.ApplyNewSkin(this.currentHero);
        }

        if (skinVariationData.Body != currentBody)
        {
            currentBody.SetActive(false);
            skinVariationData.Body.SetActive(true);
            currentBody = skinVariationData.Body;
        }

        if (skinVariationData.Parts != currentParts)
        {
            currentParts.SetActive(false);
            skinVariationData.Parts.SetActive(true);
            currentParts = skinVariationData.Parts;
        }

        if (skinVariationData.GlowingParts != currentGlowingParts)
        {
            currentGlowingParts.SetActive(false);
            skinVariationData.GlowingParts.SetActive(true);
            currentGlowingParts = skinVariationData.GlowingParts;
        }

        if (skinVariationData.SkinObject != currentSkin)
        {
            currentSkin.SetActive(false);
            skinVariationData.SkinObject.SetActive(true);
            currentSkin = skinVariationData.SkinObject;
        }

        // Materials are set on every call, even when no object changed, so picking another
        // variation that shares the same objects still recolours them.
        currentBody.GetComponent<Renderer>().sharedMaterial         = skinVariationData.BodyMaterial;
        currentParts.GetComponent<Renderer>().sharedMaterial        = skinVariationData.PartsMaterial;
        currentGlowingParts.GetComponent<Renderer>().sharedMaterial = skinVariationData.GlowingPartsMaterial;
        currentSkin.GetComponent<Renderer>().sharedMaterial         = skinVariationData.SkinMaterial;
    }

    public int GetSkinCount()
    {
        return this.skins.Length;
    }

    public int GetVariationCount(int skin)
    {
        // Out-of-range skins report zero variations instead of indexing past the array.
        if (skin >= this.skins.Length)
        {
            return 0;
        }
        return this.skins[skin].Variations.Length;
    }

    public Sprite GetSpriteForSkin(int skin, int variation)
    {
        if (skin >= GetSkinCount())
        {
            skin = 0;
        }
        if (variation >= GetVariationCount(skin))
        {
            variation = 0;
        }

        return this.skins[skin].Variations[variation].Icon;
    }

    public bool HasSkin(int skin, int variation)
    {
        // Skin 0, variation 0 counts as owned without any stored record.
        if (skin == 0 && variation == 0)
        {
            return true;
        }

        var gameState = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>();
        foreach (var skinData in gameState.Skins)
        {
            if (skinData.Hero == skin && skinData.Variation == variation)
            {
                return true;
            }
        }

        return false;
    }

    public void BuySkin(int skin, int variation)
    {
        // Already-owned choices, including 0/0, and out-of-range ones return silently; the method
        // only appends the ownership record and does not check or charge the price itself.
        if (HasSkin(skin, variation))
        {
            return;
        }

        if (skin >= GetSkinCount())
        {
            return;
        }

        if (variation >= GetVariationCount(skin))
        {
            return;
        }

        var gameState   = StoreDataSingleton.GetInstance().StoreDataPool.Get<GameState>();

        var data        = new StoreData.Skin();
        data.Hero       = skin;
        data.Variation  = variation;

        gameState.Skins.Add(data);
    }

    public int GetSkinPrice(int skin, int variation)
    {
        // The design table numbers from 1, so skin 0, variation 2 looks up the row with Skin 1 and
        // Variation 3; with no matching row the price is 0.
        ++skin;
        ++variation;

        var skinSettingsData = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.SkinSettings>();

        for (int i = 0; i < skinSettingsData.GetLineCount(); ++i)
        {
            DesignData.SkinSettings skinSettings = skinSettingsData.Get(i);

            if (skinSettings.Skin == skin && skinSettings.Variation == variation)
            {
                return skinSettings.Price;
            }
        }

        return 0;
    }

    public string GetSkinNameId(int skin, int variation)
    {
        ++skin;
        ++variation;

        var skinSettingsData = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.SkinSettings>();

        for (int i = 0; i < skinSettingsData.GetLineCount(); ++i)
        {
            DesignData.SkinSettings skinSettings = skinSettingsData.Get(i);

            if (skinSettings.Skin == skin && skinSettings.Variation == variation)
            {
                return skinSettings.Name;
            }
        }

        // Empty when no design row matches.
        return string.Empty;
    }

    public bool SkinAvailable(int skin, int variation)
    {
        ++skin;
        ++variation;

        var skinSettingsData = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.SkinSettings>();

        for (int i = 0; i < skinSettingsData.GetLineCount(); ++i)
        {
            DesignData.SkinSettings skinSettings = skinSettingsData.Get(i);

            if (skinSettings.Skin == skin && skinSettings.Variation == variation)
            {
                return skinSettings.Available;
            }
        }

        // A variation with no design row is treated as unavailable.
        return false;
    }

    public bool HasNewSkinsWithIgnore(int skinToIgnore)
    {
        var skinSettingsData = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.SkinSettings>();

        for (int i = 0; i < skinSettingsData.GetLineCount(); ++i)
        {
            DesignData.SkinSettings skinSettings = skinSettingsData.Get(i);
            // Rows are 1-based, so subtracting 1 compares against the 0-based index: ignoring skin
            // 1 skips every row with Skin 2.
            if (skinSettings.Skin-1 == skinToIgnore)
            {
                continue;
            }
            // Same test as IsSkinNew, applied to each design row until one matches.
            if (skinSettings.Available && !HasSkin(skinSettings.Skin-1, skinSettings.Variation-1) && !IsSkinWatched(skinSettings.Skin-1, skinSettings.Variation-1))
            {
                return true;
            }
        }

        return false;
    }

    public bool HasNewSkins()
    {
        var skinSettingsData = DesignDataSingleton.GetInstance().DDPool.GetData<DesignData.SkinSettings>();

        for (int i = 0; i < skinSettingsData.GetLineCount(); ++i)
        {
            DesignData.SkinSettings skinSettings = skinSettingsData.Get(i);

            if (skinSettings.Available && !HasSkin(skinSettings.Skin-1, skinSettings.Variation-1) && !IsSkinWatched(skinSettings.Skin - 1, skinSettings.Variation - 1))
            {
                return true;
            }
        }

        return false;
    }

    public bool IsSkinNew(int skin, int variation)
    {
        return SkinAvailable(skin, variation) && !HasSkin(skin, variation) && !IsSkinWatched(skin, variation);
    }

    public void SetSkinWatched(int skin, int variation)
    {
        // The key uses 0-based indices, so skin 1, variation 2 gives SkinNew_1_2; IsSkinWatched
        // must build the same string.
        var key = string.Format("SkinNew_{0}_{1}", skin, variation);
        PlayerPrefs.SetInt(key, 1);
    }

    private bool IsSkinWatched(int skin, int variation)
    {
        var key = string.Format("SkinNew_{0}_{1}", skin, variation);
        return PlayerPrefs.GetInt(key, 0) == 1;
    }
}
