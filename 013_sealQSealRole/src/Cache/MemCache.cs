using System.Runtime.Caching;

namespace seal.QSealRole.Cache;


//--------------------------------------------------------------------------
internal class MemCache : IMemCache
//--------------------------------------------------------------------------
{
    // region 1. Kontener tego typu objektów
    internal const string CACHE_ID = "SealCache";
    /// <summary>
    /// Each MemCache instance owns its own MemoryCache, so sharing cached data needs a single
    /// registered instance.
    /// </summary>
    private readonly MemoryCache _cache = new(CACHE_ID);
    private readonly CacheItemPolicy _policy = new()
    {
        SlidingExpiration = TimeSpan.FromHours(24)
    };



    /// <summary>
    /// Umieszczanie objektu w pamięci cache. Jeżeli istnieje objekt o takim kluczu,
    /// to nie ma efektu umieszczenia.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="item"></param>
    /// <returns>sukces operacji</returns>
    //----------------------------------------------------------------------
    public bool AddItem(string key, object item)
    //----------------------------------------------------------------------
    {
        // Returns false and keeps the old entry if the key is present, so replacing a value needs
        // RemoveItem first.
        return _cache.Add(key, item, _policy);
    }

    /// <summary>
    /// Usówanie objektu o podanym kluczu z pamięci cache
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    //----------------------------------------------------------------------
    public bool RemoveItem(string key)
    //----------------------------------------------------------------------
    {
        return _cache.Remove(key) != null;
    }
    
    
    /// <summary>
    /// Pobranie objektu o podanym kluczu z pamięci cache, a jeżeli
    /// nie ma takiego objektu to zwracany jest null.
    /// </summary>
    /// <param name="key"></param>
    /// <returns>objekt o zadanym kluczu</returns>
    //----------------------------------------------------------------------
    public object GetItem(string key)
    //----------------------------------------------------------------------
    {
        return _cache.Get(key);
    }
    
    

    /// <summary>
    /// Zapytanie, czy pamięć cache zawiera objekt o podanym kluczu
    /// </summary>
    /// <param name="key"></param>
    /// <returns>czy jest objekt</returns>
    //----------------------------------------------------------------------
    public bool ContainsItem(string key)
    //----------------------------------------------------------------------
    {
        return _cache.Contains(key);
    }
}
