/// <summary>
/// Plain data record for one queued animation, filled in before EnqueueAnimation. The constructor
/// sets status to Constants.NONE, which is -1, the same value AnimationController.NONE uses to
/// discard an entry. It zeroes the scalar fields and allocates seven int arrays of max_member
/// length. Init reallocates only those arrays and leaves status, combo, order and timing fields
/// unchanged.
/// </summary>
public class AnimationParameter {

    //====== Enq時 ==================================

    //アニメーションの種類
    public int status;

    //キュー時の使用済みカード枚数
    public float queueNum;

    //連撃数
    public int attackOrder;

    //全連撃数
    public int allAttackCount;

    //アニメスキップ時間
    public float skipTime;

    //ミッションメダル
    public int medal;

    //コンボ数
    public int combo;

    //[味方用]
    //サバオ番号
    public int[] member;

    //敵番号
    public int[] target;

    //回復量
    public int[] healHp;

    //HP記録
    public int[] beforeHp;

    //攻撃属性
    public int[] atkAtr;

    //攻撃力
    public int[] atkPt;

    //死亡フラグ
    public int[] isDead;

    public AnimationParameter(int max_member) {
        status = Constants.NONE;
        combo = 0;
        queueNum = 0.0f;
        attackOrder = 0;
        allAttackCount = 0;
        skipTime = 0.0f;
        medal = 0;
        this.member = new int[max_member];
        this.target = new int[max_member];
        this.healHp = new int[max_member];
        this.beforeHp = new int[max_member];
        this.atkPt = new int[max_member];
        this.atkAtr = new int[max_member];
        this.isDead = new int[max_member];
    }

    public void Init(int max_member)
    {
        this.member = new int[max_member];
        this.target = new int[max_member];
        this.healHp = new int[max_member];
        this.beforeHp = new int[max_member];
        this.atkPt = new int[max_member];
        this.atkAtr = new int[max_member];
        this.isDead = new int[max_member];

    }
}
