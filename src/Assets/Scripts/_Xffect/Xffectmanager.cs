using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Klasa zrzdzajaca instancjami klas XffectElementScript.
/// </summary>
public class XffectManager
{
    /// <summary>
    /// Instancja klasy.
    /// </summary>
    private static XffectManager instance;
    /// <summary>
    /// Słownik zawieracący jako klucz typ efektu graficznego (partykuły) oraz jako wartość listy z tymi efektami graficznymi.
    /// </summary>
    private Dictionary<XffectType, LinkedList<XffectElementScript>> unregisteredParticles;

    #region Konstruktor

    /// <summary>
    /// Konstruktor klasy.
    /// </summary>
    private XffectManager()
    {
        unregisteredParticles = new Dictionary<XffectType, LinkedList<XffectElementScript>>();
    }

    /// <summary>
    /// Metoda tworząca nową instancję klasy, wcześniej czyszcząca poprzednią jeżeli istnieje.
    /// </summary>
    public static void CreateInstance()
    {
        if (instance != null)
        {
            Destroy();
        }

        instance = new XffectManager();
    }

    /// <summary>
    /// Metoda czyszcząca instancję tej klasy.
    /// </summary>
    public static void Destroy()
    {
        foreach (var list in instance.unregisteredParticles)
        {
            foreach (XffectElementScript xffect in list.Value)
            {
                if (xffect != null)
                {
                    Object.Destroy(xffect.gameObject);
                }
            }
        }


        instance.unregisteredParticles.Clear();
    }

    #endregion

    #region Create & Get & Unregistered

    /// <summary>
    /// Metoda zwracająca partykuły z puli jeżeli takowe istnieją w puli, wpp tworzy lub pobiera z zasobów partykuły z wskazanego typu.
    /// Metoda ma również ustalić nowych rodziców oraz pozycje i rotacje partykuł.
    /// </summary>
    /// <param name="resourcePath">Ścieżka do zasobu partykuły.</param>
    /// <param name="type">Typ partykuły.</param>
    /// <param name="parent">Nowy rodzic partykuły.</param>
    /// <param name="position">Pozycja partykuły.</param>
    /// <param name="rotation">Rotacja partykuły.</param>
    /// <returns>Partykułe typu XffectElementScript</returns>
    public static XffectElementScript GetXffect(string resourcePath, XffectType type, Transform parent, Vector3 position, Quaternion rotation)
    {
        return GetXffect(type, resourcePath, parent, position, rotation);
    }
    public static XffectElementScript GetXffect(string resourcePath, XffectType type, Transform parent = null)
    {
        return GetXffect(type, resourcePath, parent);
    }

    /// <summary>
    /// Metoda zwracająca partykuły z puli jeżeli takowe istnieją w puli, wpp tworzy lub pobiera z zasobów partykuły z wskazanego typu.
    /// Metoda ma również ustalić nowych rodziców oraz pozycje i rotację partykuł.
    /// </summary>
    /// <param name="type">Typ partykuły.</param>
    /// <param name="resourcePath">Ścieżka do zasobu partykuły.</param>
    /// <param name="parent">Nowy rodzic partykuły.</param>
    /// <param name="position">Pozycja partykuły.</param>
    /// <param name="rotation">Rotacja partykuły.</param>
    /// <returns>Partykułe typu XffectElementScript</returns>
    private static XffectElementScript GetXffect(XffectType type, string resourcePath, Transform parent, Vector3? position = null, Quaternion? rotation = null)
    {
        //Pobieranie partykuły z puli.
        if (instance.unregisteredParticles.ContainsKey(type) && instance.unregisteredParticles[type].Count > 0)
        {

            XffectElementScript tmp = instance.unregisteredParticles[type].Last.Value;
            instance.unregisteredParticles[type].RemoveLast();

            tmp.unregistered = false;

            if (parent != null)
                tmp.transform.parent = parent;

            if (position != null && rotation != null)
            {
                tmp.transform.position = position.Value;
                tmp.transform.rotation = rotation.Value;
            }

            tmp.ResetXffects();

            tmp.gameObject.SetActive(true);

            return tmp;
        }
        //Jeżeli nie ma partykuły w puli, tworzenie lub pobieranie z zasobów 
        else
        {
            XffectElementScript xffect = null;

            if (position != null && rotation != null)
            {
                GameObject prefab = ResourceManager.GetResource(resourcePath) as GameObject;
                GameObject gameObject = Object.Instantiate(prefab, position.Value, rotation.Value) as GameObject;
                xffect = gameObject.GetComponent<XffectElementScript>();
            }
            else
            {
                xffect = ((GameObject) Object.Instantiate(ResourceManager.GetResource(resourcePath))).GetComponent<XffectElementScript>();

            }

            xffect.unregistered = false;

            if (parent != null)
                xffect.transform.parent = parent;


            if (xffect.IsSingleUse() && xffect.useManager)
            {
                ((XffectElementSingleUseScript) xffect).Init();
                xffect.ResetXffects();
            }

            return xffect;
        }
    }



    /// <summary>
    /// Metoda tworzyjąca wskazany efek i umieszczająca go w puli.
    /// </summary>
    /// <param name="resourcePath">Ścieżka do zasobu partykuły.</param>
    /// <param name="type">Typ partykuły.</param>
    public static void CreateUnregistered(string resourcePath, XffectType type)
    {
        GameObject prefab = ResourceManager.GetResource(resourcePath);
        GameObject gameObject = Object.Instantiate(prefab);
        XffectElementScript xffect = gameObject.GetComponent<XffectElementScript>();

        if (xffect.IsSingleUse() && xffect.useManager)
        {
            ((XffectElementSingleUseScript) xffect).Init();
        }

        Unregister(xffect);
    }

    /// <summary>
    /// Metoda wyłączająca zarejestrowany efken z gry i umieszcająca go w puli.
    /// </summary>
    /// <param name="xffect">Zarejestrowany efekt aktywny w grze.</param>
    public static void Unregister(XffectElementScript xffect)
    {
        if (xffect.useManager == false)
            return;

        XffectType type = xffect.type;

        xffect.gameObject.SetActive(false);
        xffect.transform.parent = null;
        xffect.unregistered = true;

        if (!instance.unregisteredParticles.ContainsKey(type))
        {
            instance.unregisteredParticles.Add(type, new LinkedList<XffectElementScript>());
        }

        instance.unregisteredParticles[type].AddLast(xffect);
    }

    #endregion


    public enum XffectType
    {
        ARROW = 0,
        ARROW_FIRE = 1,
        FIREBALL_DRAGON = 2,
        WITCH_MISSILE = 3,
        WITCH_SKILL_EFFECT = 4,
        SPEAR_THROW = 5,
        DARK_ANGEL_ATTACK = 6,
        ICEBALL = 7,
        SORCERER_ATTACK = 8,
        FIRE_EFFECT_DRAGON = 9,
        BUILDING_LEVEL_UP = 10,
        UNIT_SPAWN = 11,
        UNIT_DEAD = 12,
        BERSERKER_RAGE = 13,
        BIGGY_SKILL = 14,
        DARK_ANGEL_SKILL = 15,
        DARK_ANGEL_HEAL = 16,
        FORSETI_SKILL = 17,
        KVASIR_SKILL = 18,
        MAGNI_SKILL = 19,
        DOMINATOR_HIT = 20,
        SORCERER_SKILL = 21,
        ARROW_TOWER = 22,
        ICEBALL_HIT = 23,
        ARROW_FROST = 24,
        HEL_ATTACK = 25,
        MYSTIC_ATTACK = 26,
        FREYA_ATTACK = 27,
        MYSTIC_SKILL = 28,
        BRUNHILD_SKILL = 29,
        DRUID_SKILL = 30,
        HEL_SKILL = 31,
        EXECUTOR_SKILL = 32,
        FREYA_SKILL = 33,
        UNDEAD_SKILL = 34,
        HIT_GOLD = 35,
        HIT_FOOD = 36,
        VALKYRIE_ATK = 37,
        COLLECT_GOLD = 38,
        COLLECT_FOOD = 39,
        VALKYRIE_ATK_HIT = 40,
        FIRE_EFFECT = 41,
        FREYA_SKILL_EFFECT = 42,
        STUN_EFFECT = 43,
        HEL_SKILL_EFFECT = 44,
        UNDEAD_SKILL_EFFECT = 45,
        PORTAL_ENTER = 46,
        URD_HEAL_EFFECT = 47,
        URD_ATTACK = 48,
        IGNIS_ATTACK = 49,
        URD_HIT = 50,

        RAGNAR_SKILL = 52,
        DELLING_PROJECTILE = 53,
        DELLING_MINION_SPAWN = 54,
        DELLING_MINION_EXPLODE = 55,
        ODIN_PROJECTILE = 56,
        ODIN_VALKYRIE_ATTACK = 57,
        MAGNI_SKILL_EXPLODE = 58,
        DEFENSE_BALLISTA = 59,
        ARROW_BARRAGE = 60
    }
}
