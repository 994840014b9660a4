namespace seal.QSealRole.Cache;


/// <summary>
/// Pamięć cache przechowuje konfigurację pieczęci oraz wyniki
/// walidacji certyfikatów.
/// </summary>
public interface IMemCache
{
    /// <summary>
    /// Umieszczanie objektu w pamięci cache. Jeżeli istnieje objekt o takim kluczu,
    /// to nie ma efektu umieszczenia.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="item"></param>
    /// <returns>sukces operacji</returns>
    bool AddItem(string key, object item);
    
   

    /// <summary>
    /// Usówanie objektu o podanym kluczu z pamięci cache
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    bool RemoveItem(string key);

    /// <summary>
    /// Pobranie objektu o podanym kluczu z pamięci cache, a jeżeli
    /// nie ma takiego objektu to zwracany jest null.
    /// </summary>
    /// <param name="key"></param>
    /// <returns>objekt o zadanym kluczu</returns>
    object GetItem(string key);

    /// <summary>
    /// Zapytanie, czy pamięć cache zawiera objekt o podanym kluczu
    /// </summary>
    /// <param name="key"></param>
    /// <returns>czy jest objekt</returns>
    bool ContainsItem(string key);
}
