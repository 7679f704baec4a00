/*
 * Caches prefabs loaded from Resources, keyed by ItemId. PrepareProducts and PrepareItems preload
 * a list, and GetLoadedResource returns the cached prefab, or null if it was never loaded or could
 * not be found. The instance survives scene loads. It is either placed in a scene or created on
 * first access to Instance, and either way Awake runs Init, which registers it and makes it
 * persistent. UnloadAll and OnDestroy empty the cache and ask Unity to release assets that are no
 * longer used.
 */
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    private const string ItemsResPath = "Prefabs/";
    private const string ProductsResPath = "Prefabs/Products/";
    private const string CustomProductsResPath = "Prefabs/Products/Custom/";

    private Dictionary<string, GameObject> _items;

    private static ResourcesManager _instance;
    private bool _inited = false;

    public static ResourcesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("#ResourceManager").AddComponent<ResourcesManager>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        Init();
    }

    private void Init()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
        _items = new Dictionary<string, GameObject>();
    }

    public GameObject GetLoadedResource(ItemSettings item)
    {
        if (_items.ContainsKey(item.ItemId))
        {
            return _items[item.ItemId];
        }
        else
        {
            return null;
        }
    }

    public void UnloadAll()
    {
        _items = new Dictionary<string, GameObject>();
        Resources.UnloadUnusedAssets();
    }

    public void PrepareProducts(List<ProductSettings> currentReceiptAllProducts, string customResourcesDirectory = "")
    {
        var resourcesPath = ProductsResPath;
        if (!string.IsNullOrEmpty(customResourcesDirectory))
        {
            // The custom folder name is appended with no separator, and the ItemId is appended the
            // same way in LoadResource. So a custom directory needs its own trailing slash, for
            // example "Winter/".
            resourcesPath = CustomProductsResPath + customResourcesDirectory;
        }

        foreach (var product in currentReceiptAllProducts)
        {
            // LoadResource returns false both when the product is already cached and when no
            // prefab is found. A cached product therefore also reaches the fallback, which returns
            // at once because the product is already in the cache.
            if (LoadResource(product, resourcesPath) == false)
            {
                if (resourcesPath != ProductsResPath)
                {
                    LoadResource(product, ProductsResPath);
                }
            }
        }
    }

    public void PrepareItems(List<ItemSettings> capItems, string customResourcesDirectory = "")
    {
        var resourcesPath = ItemsResPath;
        if (!string.IsNullOrEmpty(customResourcesDirectory))
        {
            resourcesPath += customResourcesDirectory;
        }

        foreach (var item in capItems)
        {
            LoadResource(item, resourcesPath);
        }
    }

    /// <summary>
    /// Each ItemId is loaded at most once. A later request from a different directory keeps the
    /// first prefab that was cached.
    /// </summary>
    private bool LoadResource(ItemSettings item, string directory = "")
    {
        if (_items.ContainsKey(item.ItemId))
        {
            return false;
        }

        GameObject prefab = Resources.Load<GameObject>(directory + item.ItemId);
        if (prefab != null)
        {
            _items.Add(item.ItemId, prefab);
        }

        return prefab != null;
    }

    private void OnDestroy()
    {
        UnloadAll();
        _instance = null;
    }
}
