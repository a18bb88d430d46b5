// Stand-in for the maker's LorraRo framework: the names of the news server's category codes, in English and in
// each language that its data has news in (Hindi); the other languages' enums stay empty.
namespace LorraRo.Models
{
    public enum NewsCategory { National = 1, World = 2, Business = 3, Technology = 4, Sports = 5, Entertainment = 6, Health = 7, Science = 8 }
    public enum NewsCategory_Hindi { राष्ट्रीय = 1, विश्व = 2, व्यापार = 3, प्रौद्योगिकी = 4, खेल = 5, मनोरंजन = 6, स्वास्थ्य = 7, विज्ञान = 8 }
    public enum NewsCategory_Punjabi { }
    public enum NewsCategory_Marathi { }
    public enum NewsCategory_Bengali { }
    public enum NewsCategory_Gujarati { }
    public enum NewsCategory_Tamil { }
    public enum NewsCategory_French { }
    public enum NewsCategory_Kannada { }
    public enum NewsCategory_Russian { }
    public enum NewsCategory_Telugu { }
    public enum NewsCategory_Danish { }
    public enum NewsCategory_ChineseTraditional { }
    public enum NewsCategory_ChineseSimplified { }
    public enum NewsCategory_Japanese { }
    public enum NewsCategory_Sinhala { }
    public enum NewsCategory_Swahili { }
    public enum NewsCategory_Finnish { }
    public enum NewsCategory_Hungarian { }
    public enum NewsCategory_Dutch { }
    public enum NewsCategory_Filipino { }
    public enum NewsCategory_Nepali { }
    public enum NewsCategory_Romanian { }
    public enum NewsCategory_Portuguese { }
    public enum NewsCategory_Italian { }
    public enum NewsCategory_Spanish { }
}
