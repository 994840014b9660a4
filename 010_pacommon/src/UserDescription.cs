namespace pa.common {

    /// <summary>
    /// Dane użytkownika umieszczane w pieczęci (imię i nazwisko zlecającego).
    /// </summary>
    public class UserDescription {

        public string Imie {
            get;
            set;
        }

        public string Nazwisko {
            get;
            set;
        }
    }
}
