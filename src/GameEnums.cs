/*
 * Declares the SRPG namespace's shared enumerations, three small interfaces and a serializable
 * vertex struct; none of it holds state or runs logic. Most enums take implicit values counting up
 * from zero, so a member's position is its number. Inserting or reordering members renumbers every
 * later one, which changes the meaning of any value already stored as an integer.
 * EUnitCommandFlag, EUnitFlag, SkillFlags and GiftTypes use distinct powers of two, so their
 * members combine with bitwise OR and are tested with AND. PlayerPartyTypes, VERSUS_TYPE,
 * TOWER_RANK and TOWER_SCORE_TYPE end with a sentinel equal to the number of members before it.
 */
using System;
using UnityEngine;

namespace SRPG
{
    /// <summary>
    /// Normal through Versus take 0 to 7, so Max is 8, the count of the members before it. Adding a
    /// party type ahead of Max raises that count by one.
    /// </summary>
    public enum PlayerPartyTypes
    {
        Normal,
        Event,
        Multiplay,
        Arena,
        ArenaDef,
        Character,
        Tower,
        Versus,
        Max,
    }

    /// <summary>
    /// Values run 0 to 6 in order and are not single bits, so they cannot be combined: MapStart (1)
    /// | UnitStart (2) gives 3, which is MapCommand.
    /// </summary>
    public enum EBattleFlag
    {
        Initialized,
        MapStart,
        UnitStart,
        MapCommand,
        Battle,
        PredictResult,
        SuspendStart,
    }

    public enum EBattleCommand
    {
        None,
        Attack,
        Skill,
        Item,
        Wait,
    };

    /// <summary>
    /// Lists the same stats as StatusTypes but without Hp, so each shared member is one lower here.
    /// StatusValues.Atk is 2 while StatusTypes.Atk is 3, so a plain cast between the two enums
    /// lands on a different stat.
    /// </summary>
    internal enum StatusValues : int
    {
        Mp,
        MpIni,
        Atk,
        Def,
        Mag,
        Mnd,
        Rec,
        Dex,
        Spd,
        Cri,
        Luk,
        Mov,
        Jmp,
    }

    public enum ELineType
    {
        None,
        Direct,
        Curved,
        Stab,
    };

    /// <summary>
    /// The laser shapes are not contiguous: Laser is 3, while LaserSpread, LaserWide, LaserTwin and
    /// LaserTriple are 9, 10, 12 and 13, with Horse at 11. A range check on values therefore does
    /// not pick out the lasers as a group.
    /// </summary>
    public enum ESelectType
    {
        Cross,
        Diamond,
        Square,
        Laser,
        All,
        Wall,
        WallPlus,
        Bishop,
        Victory,
        LaserSpread,
        LaserWide,
        Horse,
        LaserTwin,
        LaserTriple,
        SquareOutline,
    };

    public enum ESkillTarget
    {
        /// <summary>
        /// Self is 0, so a field of this type that is never assigned reads as Self.
        /// </summary>
        Self,
        SelfSide,
        EnemySide,
        UnitAll,
        NotSelf,        // Self以外
        GridNoUnit,     // グリッド上で対象ユニット無し
    }

    public enum ESkillTiming
    {
        Used,
        Passive,
        Wait,
        Dead,
        DamageCalculate,
        DamageControl,
        Reaction,
        FirstReaction,
        Auto,
    }

    public enum ESkillCondition
    {
        None,
        Dying,
    }

    public enum EEffRange
    {
        Self,
        SelfNearAlly, // 自分と近い味方を含む
    }

    public enum EGridState
    {
        Select,
        Target,
    }

    public enum ESkillType
    {
        Attack,
        Skill,
        Passive,
        Item,
        Reaction,
    }

    public enum EAbilityType
    {
        Active,
        Passive,
    }

    public enum EAbilitySlot
    {
        Action,
        Support,
        Reaction,
    }

    public enum EAppType
    {
        Standard,
        AllKillCount,
        SelfKillCount,
    }

    public enum EEventType
    {
        None,
        Win,
        Lose,
        Treasure,
        Gem,
    }

    public enum ESex
    {
        Unknown,
        Male,
        Female,
    }

    public enum EElement
    {
        /// <summary>
        /// None is 0, and Fire through Dark take 1 to 6. The Assist_ and Resist_ element members of
        /// ParamTypes follow the same Fire-to-Dark order.
        /// </summary>
        None,
        Fire,
        Water,
        Wind,
        Thunder,
        Shine,
        Dark,
    }

    public enum ERarity
    {
        /// <summary>
        /// Declared from NN = 0 up to LD = 5, so comparing values orders rarities in this listing.
        /// </summary>
        NN,
        HN,
        RR,
        SR,
        UR,
        LD,
    }

    public enum JobTypes
    {
        None,
        Attacker,
        Defender,
        Healer,
        Supporter,
    }

    public enum EUnitDirection
    {
        PositiveX,
        PositiveY,
        NegativeX,
        NegativeY,
        /// <summary>
        /// Auto is 4 and comes after the four axis directions, which hold 0 to 3.
        /// </summary>
        Auto,
    }

    public enum ECastTypes
    {
        Chant,
        Charge,
        Jump,
    }

    // ユニットの行動可能フラグ
    public enum EUnitCommandFlag
    {
        /// <summary>
        /// Two separate bits, so a unit free to both move and act carries Move | Action = 3. No
        /// member names 0, the value with neither bit set.
        /// </summary>
        Move    = 1,
        Action  = 2,
    }

    public enum EUnitFlag
    {
        /// <summary>
        /// Each member is its own bit, from 1 up to 131072 (1 &lt;&lt; 17), so every flag a unit
        /// holds fits in one int: Moved | Action is 2 | 4 = 6. The enum has no [Flags] attribute,
        /// so ToString on a combined value returns the number, and no member is 0.
        /// </summary>
        Entried             = 1,
        Moved               = 2,
        Action              = 4,
        Searched            = 8,
        Defended            = 16,
        SideAttack          = 32,
        BackAttack          = 64,
        Escaped             = 128,
        Sneaking            = 256,
        Paralysed           = 512,
        ForceMoved          = 1024,
        ForceEntried        = 2048,
        ForceAuto           = 4096,
        EntryDead           = 8192,
        FirstAction         = 16384,
        DisableFirstVoice   = 32768,
        DamagedActionStart  = 65536,
        TriggeredAutoSkills = 131072,
    }

    public enum EUnitSide
    {
        Player,
        Enemy,
        Neutral,
    }

    public enum EUnitType
    {
        Unit,
        Treasure,
        Gem,
        EventUnit,
    }

    public enum ESaleType
    {
        Gold,
        Coin,
        TourCoin,
        ArenaCoin,
        PiecePoint,
        MultiCoin,
        EventCoin,
        Coin_P,
    }

    public enum EItemType
    {
        /// <summary>
        /// Used is 0, so an unassigned EItemType reads as Used. The values run up to ApHeal at 20.
        /// </summary>
        Used,
        UnitPiece,
        ItemPiece,
        Equip,
        Material,
        ExpUpPlayer,
        ExpUpUnit,
        ExpUpSkill,
        ExpUpEquip,
        GoldConvert,
        Ticket,
        ItemPiecePiece,
        Other,
        ExpUpArtifact,
        ArtifactPiece,
        UnitSkin,
        Unit,
        EventCoin,
        UnitSelectItem,
        Award,
        ApHeal,
    }

    /// <summary>
    /// バトルの結果
    /// </summary>
    public enum BtlResultTypes
    {
        Win,
        Lose,
        Retire,
        Cancel,

        /// <summary>
        /// Draw takes 4, the value right after Cancel; the blank line above it does not affect the
        /// numbering.
        /// </summary>
        Draw,
    }

    public enum BtlEndTypes
    {
        com,
        multi,
        colo,
    }


    /// <summary>
    /// [スクロール可能リスト]絞り込み/並び替え対応
    /// </summary>
    public interface ISortableList
    {
        /// <summary>
        /// Receives a sort key as a string, a direction flag and an array of filter strings; the
        /// interface fixes only this signature.
        /// </summary>
        void SetSortMethod( string method, bool ascending, string[] filters );
    }

    public interface IGameParameter
    {
        void UpdateValue();
    }

    public interface ScrollListSetUp
    {
        void OnSetUpItems();
        void OnUpdateItems( int idx, GameObject obj );
    }

    public enum BuffTypes
    {
        Buff,
        Debuff
    }

    public enum BuffMethodTypes
    {
        Add,
        Highest,
        Lowest,
    }

    public enum SkillLockTypes
    {
        None,
        PartyMemberUpper,
        PartyMemberLower,
        EnemyMemberUpper,
        EnemyMemberLower,
        HpUpper,
        HpLower,
        OnGrid, // 自分が配置されているグリッドに対し発動
    }

    public enum StealTypes
    {
        None,
        /// <summary>
        /// None gets 0 implicitly, and the explicit 1 to 3 match what implicit numbering would
        /// give. They pin Item, Gold and Jewel to those numbers even if the members are reordered.
        /// </summary>
        Item = 1,
        Gold = 2,
        Jewel = 3,
    }

    public enum EEventGimmick
    {
        /// <summary>
        /// Only None is pinned to 0; the rest count on from it, Heal as 1 through MovUp as 10.
        /// </summary>
        None = 0,
        Heal,    // 回復
        AtkUp,   // 力が上がる
        DefUp,   // 守備が上がる
        MagUp,   // 魔力が上がる
        MndUp,   // 魔防が上がる
        RecUp,   // 回復力が上がる
        SpdUp,   // 素早さが上がる
        CriUp,   // 会心率が上がる
        LukUp,   // 運が上がる
        MovUp,   // 移動力が上がる
    }
    public enum EEventTrigger
    {
        Stop,
        Dead, //ユニットが倒された時
        Initialized,
        ExecuteOnGrid,
        HpDownBorder, //HPが指定割合下回った時
    }

    public enum GimmickSkillTriggerTypes
    {
        None,
        DamageCount,
        DeadUnit,
        OnGrid,
    }

    public enum DeadTypes
    {
        Damage,
        Poison,
        DeathSentence,
    }

    public enum DamageTypes
    {
        None = 0,
        TotalDamage,
        PhyDamage,
        MagDamage,
    }

    /// <summary>
    /// QuestCampaign.Scopesに対応する。
    /// </summary>
    public enum QuestCampaignScopes
    {
        /// <summary>
        /// Members are sequential numbers, not bits, so the combined scope needs its own member,
        /// UnitAndQuest (4). Quest (1) | Unit (3) gives 3, which is just Unit.
        /// </summary>
        None,
        Quest,
        QuestType,
        Unit,
        /// <summary>QuestとUnit。</summary>
        UnitAndQuest,
    }

    /// <summary>
    /// QuestCampaign.ValueTypesに対応する。
    /// </summary>
    public enum QuestCampaignValueTypes
    {
        /// <summary>プレイヤー経験値(未使用)。</summary>
        ExpPlayer,
        /// <summary>ユニット経験値(未使用)。</summary>
        ExpUnit,
        DropRate,
        DropNum,
        Ap,
    }

    //スキルパラメータの変動タイプ
    public enum SkillParamCalcTypes
    {
        Add,
        Scale,
        Fixed,
    }

    public enum HitReactionTypes
    {
        /// <summary>
        /// None is pinned to -1, so Normal is 0. An unassigned field of this type, which holds
        /// default(HitReactionTypes), therefore reads as Normal, not None.
        /// </summary>
        None = -1,
        Normal,     // normalスキル
        Aerial,     // aerialスキル
        Kirimomi,   // kirimomiスキル
    }


    public enum RoleTypes
    {
        None,   //属性無し
        Zenei,  //前衛
        Tyuei,  //中衛
        Kouei   //後衛
    }


    public enum SkillEffectTargets
    {
        Target, // 効果対象が SkillData.Target
        Self,   // 効果対象が 自分自身
    }

    public enum EffectCheckTargets
    {
        Target,
        User,
    }

    public enum EffectCheckTimings
    {
        ActionStart,
        Eternal,
        SkillEnd,
        AttackEnd,
        DamageEnd,
        GutsEnd,
        ClockCountUp,
        Moment,
    }

    public enum JewelDamageTypes
    {
        None,
        Calc,
        Scale,
        Fixed,
    }
    public enum MoveInputMethods
    {
        VirtualStick,   // 従来の仮想スティック
        ClickAndGo,     // タップしたところへ移動
    }

    //スキル同士の優先順位
    public enum ParamPriorities
    {
        None,
        High,
        Low,
    }

    public enum ConditionEffectTypes
    {
        None,
        CureCondition,  //状態異常回復
        FailCondition,  //状態異常
        ForcedFailCondition,    // 強制状態異常
        RandomFailCondition,    // 行動者のレベルで分岐処理する状態異常
        DisableCondition,       // 状態異常無効化
    }

    public enum SkillEffectTypes : int
    {
        None,             //効果なし

        /// <summary>
        /// Equipment = 1 restates the value its position already gives. The members after it count
        /// on from there, ending with EffReplace at 23, so inserting a member moves every later
        /// value.
        /// </summary>
        Equipment = 1,    //装備
        Attack,           //攻撃
        Defend,           //任意
        Heal,             //回復
        Buff,             //能力上昇
        Debuff,           //能力低下
        Revive,           //死者蘇生
        Shield,           //ダメージ無効化
        ReflectDamage,    //リフレクター
        DamageControl,    //ダメージ変動制御
        FailCondition,    //状態異常
        CureCondition,    //状態異常回復
        DisableCondition, //状態異常無効化
        GemsGift,         //ジェムプレゼント
        GemsIncDec,        //ジェム増減
        Guard,            //かばう
        Teleport,         // テレポート
        Changing,         //入れ替え
        RateHeal,         //%回復
        RateDamage,       //%攻撃
        PerfectAvoid,    //完全回避
        Throw,            //投げる
        EffReplace,            //スキル置換

    }

    public enum SkillFlags
    {
        /// <summary>
        /// Bits 0 to 12 give values 1 to 4096. A skill with EnableRankUp and ForceHit holds 1 |
        /// 2048 = 2049. There is no zero member, so a skill with no flags has a value with no name.
        /// </summary>
        EnableRankUp = 1, //スキルランク補正を有効にする
        EnableChangeRange = 1 << 1, //スキルランク補正「射程範囲」を有効にする
        PierceAttack = 1 << 2, //遮蔽物の影響を受けない
        SelfTargetSelect = 1 << 3, //対象選択を自分自身にしやすくする
        ExecuteCutin = 1 << 4, //スキルカットインを再生する
        ExecuteInBattle = 1 << 5, //バトル中だけスキルを発動するかどうか。
        EnableHeightRangeBonus = 1 << 6,    //高低差による、攻撃射程範囲を有効にするかどうか。
        EnableHeightParamAdjust = 1 << 7,    //高低差による、スキル効果ステータスを有効にするかどうか。
        EnableUnitLockTarget = 1 << 8, //対象をぶつかったらそこでストップさせるかどうか。
        CastBreak = 1 << 9, //詠唱を中断するかどうか
        JewelAttack = 1 << 10, //集礼の対象になるかどうか
        ForceHit = 1 << 11, //必中
        Suicide = 1 << 12, // 確定即死
    }

    /// <summary>
    /// Hp leads here, so each shared stat is one above StatusValues and two below ParamTypes: Atk
    /// is 2, 3 and 5 across those three enums.
    /// </summary>
    public enum StatusTypes
    {
        Hp,
        Mp,
        MpIni,
        Atk,
        Def,
        Mag,
        Mnd,
        Rec,
        Dex,
        Spd,
        Cri,
        Luk,
        Mov,
        Jmp,
    }

    public enum ParamTypes
    {
        /// <summary>
        /// None takes 0 and HpMax sits between Hp and Mp, which puts each stat two above its
        /// StatusTypes value: Atk is 5 here.
        /// </summary>
        None,
        Hp,
        HpMax,
        Mp,
        MpIni,
        Atk,
        Def,
        Mag,
        Mnd,
        Rec,
        Dex,
        Spd,
        Cri,
        Luk,
        Mov,
        Jmp,
        EffectRange,
        EffectScope,
        EffectHeight,
        Assist_Fire,
        Assist_Water,
        Assist_Wind,
        Assist_Thunder,
        Assist_Shine,
        Assist_Dark,
        /// <summary>
        /// Assist_Poison through Assist_GoodSleep follow EnchantTypes from Poison to GoodSleep one
        /// for one, and Resist_Poison through Resist_GoodSleep repeat that order. Each block then
        /// ends with its own ConditionAll member.
        /// </summary>
        Assist_Poison,
        Assist_Paralysed,
        Assist_Stun,
        Assist_Sleep,
        Assist_Charm,
        Assist_Stone,
        Assist_Blind,
        Assist_DisableSkill,
        Assist_DisableMove,
        Assist_DisableAttack,
        Assist_Zombie,
        Assist_DeathSentence,
        Assist_Berserk,
        Assist_Knockback,
        Assist_ResistBuff,
        Assist_ResistDebuff,
        Assist_Stop,
        Assist_Fast,
        Assist_Slow,
        Assist_AutoHeal,
        Assist_Donsoku,
        Assist_Rage,
        Assist_GoodSleep,
        Assist_ConditionAll,
        Resist_Fire,
        Resist_Water,
        Resist_Wind,
        Resist_Thunder,
        Resist_Shine,
        Resist_Dark,
        Resist_Poison,
        Resist_Paralysed,
        Resist_Stun,
        Resist_Sleep,
        Resist_Charm,
        Resist_Stone,
        Resist_Blind,
        Resist_DisableSkill,
        Resist_DisableMove,
        Resist_DisableAttack,
        Resist_Zombie,
        Resist_DeathSentence,
        Resist_Berserk,
        Resist_Knockback,
        Resist_ResistBuff,
        Resist_ResistDebuff,
        Resist_Stop,
        Resist_Fast,
        Resist_Slow,
        Resist_AutoHeal,
        Resist_Donsoku,
        Resist_Rage,
        Resist_GoodSleep,
        Resist_ConditionAll,
        HitRate,
        AvoidRate,
        CriticalRate,
        GainJewel,
        UsedJewelRate,
        ActionCount,
        SlashAttack,
        PierceAttack,
        BlowAttack,
        ShotAttack,
        MagicAttack,
        ReactionAttack,
        JumpAttack,
        GutsRate,
        AutoJewel,
        ChargeTimeRate,
        CastTimeRate,
        BuffTurn,
        DebuffTurn,
        CombinationRange,
        HpCostRate,
        SkillUseCount,
        PoisonDamage,
        PoisonTurn,
        /// <summary>
        /// The Assist and Resist members for AutoJewel and DisableHeal sit here rather than in the
        /// condition blocks above. Those blocks stop at ConditionAll, while EnchantTypes lists both
        /// conditions right after GoodSleep.
        /// </summary>
        Assist_AutoJewel,
        Resist_AutoJewel,
        Assist_DisableHeal,
        Resist_DisableHeal,
        Resist_Slash,
        Resist_Pierce,
        Resist_Blow,
        Resist_Shot,
        Resist_Magic,
        Resist_Reaction,
        Resist_Jump,
        Avoid_Slash,
        Avoid_Pierce,
        Avoid_Blow,
        Avoid_Shot,
        Avoid_Magic,
        Avoid_Reaction,
        Avoid_Jump,
    }

    public enum EnchantTypes
    {
        /// <summary>
        /// Poison is 0, and the order through GoodSleep matches the Assist_ and Resist_ condition
        /// runs in ParamTypes.
        /// </summary>
        Poison,                 //毒
        Paralysed,              //麻痺
        Stun,                   //スタン
        Sleep,                  //睡眠
        Charm,                  //魅了
        Stone,                  //石化
        Blind,                  //盲目
        DisableSkill,           //スキル使用不能
        DisableMove,            //移動不可
        DisableAttack,          //攻撃不可
        Zombie,                 //死者復活
        DeathSentence,          //死の宣告
        Berserk,                //強制攻撃
        Knockback,              //ノックバック
        ResistBuff,             //バフ・デバフ無視
        ResistDebuff,           //デバフ無効
        Stop,                   //行動停止
        Fast,                   //加速
        Slow,                   //鈍足
        AutoHeal,               //自動回復
        Donsoku,                //鈍足（休憩中のHP回復を中断）
        Rage,    // 激昂
        GoodSleep,    // 良く眠る
        AutoJewel,    // 自動集礼
        DisableHeal,    // 回復不可
    }

    public enum EnchantCategory
    {
        Assist,
        Resist,
    }

    public enum GachaTypes
    {
        Normal,
        Rare,
        Vip
    }

    /// <summary>
    /// ゲーム内で発生するイベントを表す列挙型です。
    /// </summary>
    public enum PredefinedGlobalEvents
    {
        /// <summary>
        /// 前魂石情報を更新するイベントです。
        /// </summary>
        REFRESH_COIN_STATUS,

        /// <summary>
        /// ゴールド情報を更新するイベントです。。
        /// </summary>
        REFRESH_GOLD_STATUS,

        /// <summary>
        /// メニューシーンを開放に戻るイベントです。
        /// </summary>
        UNLOAD_MENU,

        /// <summary>
        /// ネットワークエラーが発生した時の列挙型です。
        /// </summary>
        ERROR_NETWORK,

        /// <summary>
        /// ネットワークから戻るイベントです。
        /// </summary>
        BACK_NETWORK,

        /// <summary>
        /// メンテナンスネットワークの返信です。
        /// </summary>
        MAINTENANCE_NETWORK,

        /// <summary>
        /// プレイヤー情報状態を更新するイベントです。
        /// </summary>
        REFRESH_PLAYER_STATUS
    };

    public enum RestorePoints
    {
        Home,               // ホーム
        QuestList,          // クエスト一覧
        MP,                 // マルチプレイ

        UnitKyouka,         // ユニット強化：開始地点
        UnitUnlock,         // ユニット開放

        Arena,              // アリーナ
        UnitCharacterQuest, //キャラクタークエスト：ユニットを選択中はリクエスト開始不可
        ReplayQuestList,    // [リプレイ再現]クエスト一覧（ホームを経由しない）
        UnitKakera,         // ユニット強化：かけらの詳細
        Tower,              // ツインアーサー
        EventQuestList,     // イベントクエスト一覧（ホームを経由しない）
        CharacterQuestList,  // キャラクタークエスト一覧（ホームを経由しない）
        Versus              // 乱入戦
    }

    /// <summary>
    /// クエストの難易度
    /// </summary>
    public enum QuestDifficulties
    {
        Normal,
        Elite,
    }

    public enum QuestTypes
    {
        Story       = 0,
        Multi       = 1,
        Arena       = 2,
        Tutorial    = 3,
        Free        = 4,
        Event       = 5,
        Character   = 6,
        Tower       = 7,
        /// <summary>
        /// Implicit numbering continues from Tower = 7, so VersusFree is 8 and VersusRank is 9.
        /// </summary>
        VersusFree,
        VersusRank,
    }

    public enum FriendStates
    {
        None,
        Friend,
        Follow,     // フォロー中
        Follwer     // フォロワー
    }


    /// <summary>
    /// Holds four corners, each a Vector2 position paired with a Color32. The fields are public and
    /// the struct is Serializable so Unity can serialize them. As a struct, every assignment copies
    /// all eight fields, so editing a copy leaves the original unchanged.
    /// </summary>
    [Serializable]
    public struct Quad
    {
        public Vector2 v0;
        public Color32 c0;
        public Vector2 v1;
        public Color32 c1;
        public Vector2 v2;
        public Color32 c2;
        public Vector2 v3;
        public Color32 c3;
    }

    /// <summary>
    /// トロフィーの分類
    /// </summary>
    public enum TrophyCategorys
    {
        None    = 0,
        Story   = 1,
        Event   = 2,
        Training= 3,
        Other   = 4,
    }

    public enum TrophyType
    {
        Daily,
        Record
    }

    /// <summary>
    /// トロフィーの表示
    /// </summary>
    public enum TrophyDispType
    {
        None,
        Hide,
        Award,
        HideChallenge
    }

    //ユニットエントリー条件が多すぎるのでメモ
    public enum UnitEntryTypes
    {
        /// <summary>
        /// Explicit values 0 to 5 pin each entry condition to its number, with OnGridEnemy
        /// continuing the run at 5.
        /// </summary>
        None = 0,
        DecrementMember     = 1,       //Partyに居る仲間の数減ると条件満たす
        DecrementHp         = 2,       //選択したPartyで誰かのHPが減ると条件満たす
        DeadEnemy           = 3,       //Enemy倒したら条件みたす
        UsedSkill           = 4,       //対象のskillが使われると条件みたす
        OnGridEnemy = 5,    // 所定のグリッドにて登場
    }

    /// <summary>
    /// スキル状態：カテゴリー
    /// </summary>
    public enum SkillCategory
    {
        Damage,
        Heal,
        Support,
        CureCondition,
        FailCondition,
        DisableCondition,
    };

    /// <summary>
    /// コロシアム休息要素
    /// </summary>
    public enum ColoResetTypes
    {
        cooldown, //クールダウン
        colocost, //コスト
    }

    public enum eDamageDispType
    {
        Standard,   // 標準(ダメージ表示に例外的に100万、100億を導入)
        Billion,    // 億
        Trillion,   // 兆
    }

    public enum GiftTypes : long
    {
        /// <summary>
        /// Backed by long; the shifts 1 &lt;&lt; 0 to 1 &lt;&lt; 11 give 1 to 2048. A reward of
        /// gold and an artifact reads Gold | Artifact = 2 | 64 = 66. No member is 0.
        /// </summary>
        Item = 1 << 0,  // 固定アイテム（ItemParam）
        Gold = 1 << 1,  //0
        Coin = 1 << 2,  //1（魂、賢者の石？）
        ArenaCoin = 1 << 3, //2
        MultiCoin = 1 << 4, //3
        KakeraCoin = 1 << 5,    //4（コイン、伝説の金片？）
        Artifact = 1 << 6,  //5
        Unit = 1 << 7,  //6
        SelectUnitItem = 1 << 8,    //7
        SelectItem = 1 << 9,    //8
        SelectArtifactItem = 1 << 10,   //9
        Award = 1 << 11,//10
    }

    public enum ShieldTypes
    {
        None,
        UseCount,   // 回数減少
        Hp,         // 積み立ててあるHPに応じて
    }

    public enum VERSUS_ITEM_TYPE
    {
        item,
        gold,
        coin,
        unit,
        artifact,
    };

    public enum VERSUS_TYPE
    {
        Free,//フリーマッチ
        Tower,//ツインアーサー
        Friend,//観戦
        /// <summary>
        /// NUM is 3, the number of match kinds declared above it.
        /// </summary>
        NUM,
    }

    public enum TOWER_RANK
    {
        /// <summary>
        /// Ranks run from S = 0 to E_MINUS = 15, so a smaller value comes earlier in this listing,
        /// and NUM is 16.
        /// </summary>
        S,
        A_PLUS,
        A,
        A_MINUS,
        B_PLUS,
        B,
        B_MINUS,
        C_PLUS,
        C,
        C_MINUS,
        D_PLUS,
        D,
        D_MINUS,
        E_PLUS,
        E,
        E_MINUS,
        NUM,
    };

    public enum TOWER_SCORE_TYPE
    {
        TURN,   //ターン
        DIED,   //戦闘不能
        RETIRE, //リタイア
        RECOVER,    //リカバー
        /// <summary>
        /// NUM is 4, one past RECOVER.
        /// </summary>
        NUM
    }

    public enum WeaponFormulaTypes
    {
        None,
        Atk,
        Mag,
        AtkSpd,
        MagSpd,
        AtkDex,
        MagDex,
        AtkLuk,
        MagLuk,
        AtkMag,
        SpAtk,
        SpMag,
        AtkSpdDex,
        MagSpdDex,
        AtkDexLuk,
        MagDexLuk,
    }

    public enum QuestMultiTypes
    {
        NOT_MULTI   = 0,    /// マルチじゃない
        RAID        = 1,    /// レイド
        VERSUS      = 2,    /// 乱入
        // イベントで使うマルチ
        EVENT_TOP = 100,
        /// <summary>
        /// Event variants are offset by EVENT_TOP (100): RAID_EVENT is 100 + RAID = 101 and
        /// VERSUS_EVENT is 100 + VERSUS = 102. Values of 100 or more belong to the event range.
        /// </summary>
        RAID_EVENT  = 101,    /// レイドイベント
        VERSUS_EVENT= 102,    /// 乱入イベント
    }

    public enum QuestBonusObjectiveState
    {
        NotCompleted,
        Completed,
    }

    public enum KeyQuestTypes
    {
        None,
        Timer,
        Count,
    }

    [Serializable]
    public enum EShopType
    {
        Normal,
        Tabi,
        Kimagure,
        Monozuki,
        Tour,
        Arena,
        Multi,
        AwakePiece,
        Artifact,
        Event,
        Limited,
    }

    public enum QuestStates
    {
        /// <summary>
        /// New is 0, so a field of this type that is never assigned reads as New.
        /// </summary>
        New,
        Challenged,
        Cleared
    }
}
