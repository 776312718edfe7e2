/*
 * Numbers ranks from 0 upward in declaration order, so a larger value is a later rank in this
 * list. Commander is last at 34, and Count, 35, is the number of ranks.
 */
namespace DRARAVAN.AvatarWarfare
{
    /// <summary>
    /// Player levels and xp
    /// </summary>
    public enum RankLevels
    {
        Private = 0,
        PrivateFirstClass,
        Corporal,
        Sergeant,
        StaffSergeant,
        SergeantFirstClass,
        MasterSergeant,
        MasterSergeant2,
        FirstSergeant,
        FirstSergeant2,
        SergeantMajor,
        SergeantMajor2,
        CommandSergeantMajor,
        CommandSergeantMajor2,
        SecondLieutenant,
        SecondLieutenant2,
        FirstLieutenant,
        FirstLieutenant2,
        Captain,
        Captain2,
        Major,
        Major2,
        LieutenantColonel,
        LieutenantColonel2,
        Colonel,
        Colonel2,
        BrigadierGeneral,
        BrigadierGeneral2,
        MajorGeneral,
        MajorGeneral2,
        LieutenantGeneral,
        LieutenantGeneral2,
        General,
        General2,
        Commander,

        Count
    }
}
