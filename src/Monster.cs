/*
 * A box monster on a grid of rows and columns, drawn through child Slider, Text and BoxImage
 * objects. Init configures a reused instance from CfgMonster at a given level, and SetPos places
 * it on the grid. GoToNextPos animates one row down per step and reports wall damage when the
 * monster passes row 7. Hurt applies bullet damage and, on death, awards gold and plays effects.
 * Update fades the image in or out and scales the floating damage text. Recycle parks the monster
 * offscreen for reuse.
 */
using UnityEngine;
using UI;
using UnityEngine.UI;

/// <summary>
/// 怪物类
/// </summary>
public class Monster
{
    public RectTransform transform { get; private set; }

    public float radius { get; private set; }
    /// <summary>
    /// 类型
    /// </summary>
    public int type;
    private int monsterCfgId;
    /// <summary>
    /// 满血
    /// </summary>
    public float maxBlood;
    /// <summary>
    /// 血量
    /// </summary>
    public int blood;
    /// <summary>
    /// 箱子图片
    /// </summary>
    Image img;

    /// <summary>
    /// 位置 单位RowCol
    /// </summary>
    public int row { get; private set; }
    public int col { get; private set; }

    public Vector2 pos { get; private set; }
    /// <summary>
    /// 血条
    /// </summary>
    Slider slider;
    /// <summary>
    /// 血量文字
    /// </summary>
    Text text;
    /// <summary>
    /// 受击文字
    /// </summary>
    Text textHurt;
    Transform transTextHurt;

    /// <summary>
    /// 箱子落下动画
    /// </summary>
    float currY;
    float nextY;
    /// <summary>
    /// 受击动画
    /// </summary>
    Animation animation;
    public float alpha = 1;
    private Color color = new Color(1, 1, 1, 1);
    private float textHurtTime = -1;

    /// <summary>
    /// 2号怪物，boss要增加偏移位置
    /// </summary>
    Vector2 bossOffset = Vector2.zero;
    /// <summary>
    /// 血条的原始大小和位置，boss调整后还原
    /// </summary>
    Vector2 sliderSize, sliderPos;
    /// <summary>
    /// Stores the slider's prefab size and position so Init can restore them after a boss layout.
    /// </summary>
    public Monster(RectTransform t)
    {
        transform = t;
        slider = transform.Find("Slider").GetComponent<Slider>();
        sliderSize = (slider.transform as RectTransform).sizeDelta;
        sliderPos = (slider.transform as RectTransform).anchoredPosition;
        text = transform.Find("Slider/Text").GetComponent<Text>();

        textHurt = (transTextHurt = transform.Find("Text")).GetComponent<Text>();

        Transform transBoxImage = transform.Find("BoxImage");
        img = transBoxImage.GetComponent<Image>();
        animation = transBoxImage.GetComponent<Animation>();
    }

    /// <summary>
    /// 设置怪物配置和参数
    /// 生成时使用
    /// </summary>
    /// <param name="_monsterCfgId"></param>
    /// <param name="level"></param>
    public void Init(int _monsterCfgId, int level)
    {
        monsterCfgId = _monsterCfgId;
        Config.CfgMonster monster = Config.CfgMonster.Get(monsterCfgId);
        // A base of 120 units per size step; radius follows at 50 per size step.
        transform.sizeDelta = new Vector2(120 * monster.size, 120 * monster.size);
        // The boss layout is applied when size is 2 and reset otherwise, as instances are reused.
        bossOffset = Vector2.zero;
        var rectSliderTrans = slider.transform as RectTransform;
        rectSliderTrans.sizeDelta = sliderSize;
        rectSliderTrans.anchoredPosition = sliderPos;
        if (monster.size == 2)
        {
            //2号怪物在上层被遮挡，boss需要往下移动
            //往下移动与血量显示冲突，所以血条也调整
            rectSliderTrans.sizeDelta = new Vector2(160, 30);
            rectSliderTrans.anchoredPosition = Vector3.down * 80;
            bossOffset = new Vector2(62, 56);
        }
        // Example: at level 3 the HP is hp + 2 × hp_grow. maxBlood is a float, so Hurt's slider
        // ratio is not rounded by integer division.
        maxBlood = blood = monster.hp + monster.hp_grow * (level - 1);
        text.text = blood.ToString();
        slider.value = 1;
        slider.gameObject.SetActive(false);

        transTextHurt.localScale = Vector3.one;
        textHurt.text = string.Empty;
        radius = 50 * monster.size;
        // Starting below 1 lets Update fade the monster in, and the slider appears only when alpha
        // reaches 1.
        alpha = 0.9f;
        color.a = alpha;
        img.color = color;
        img.overrideSprite = ResManager.Instance.GetSprite("Monster/" + monster.icon);
    }

    public void Recycle()
    {
        transform.anchoredPosition = Vector2.up * 9999;
    }

    public void SetPos(int r, int c) {
        row = r;
        col = c;
        // The grid maps to anchored units 117 apart. For example, row 0, col 0 sits at (-238,
        // -139.5) before bossOffset is added.
        pos = new Vector3(col * 117 - 238, -139.5f - row * 117);
        pos += bossOffset;
        transform.anchoredPosition = pos;

    }

    public void SetBlood(int b)
    {
        maxBlood = blood = b;
        slider.value = 1;
        text.text = blood.ToString();
    }
    /// <summary>
    /// 移动一格
    /// </summary>
    /// <param name="lerp"></param>
    /// <returns></returns>
    public int GoToNextPos(float lerp) {
        int wallDamage = 0;
        // A lerp of 0 starts a step: the row advances and the start and end heights are captured.
        // Calls must therefore begin each step with 0 before passing fractions up to 1.
        if (lerp == 0)
        {
            row++;
            // Past the last row the monster is killed without a gold award, moved offscreen, and
            // its config's wall_damage is returned; on later calls the row stays at 8 or more, and
            // 0 is returned.
            if (row >= 8)
            {
                //箱子超过底部，对墙壁造成伤害
                blood = 0;
                pos = Vector3.up * 9999;
                Config.CfgMonster monster = Config.CfgMonster.Get(monsterCfgId);
                wallDamage = monster.wall_damage;
            }
        }
        if (row < 8)
        {
            if (lerp == 0)
            {
                // bossOffset is removed here and added back below, so the interpolation runs in
                // plain grid heights.
                currY = pos.y - bossOffset.y;
                nextY = -139.5f - row * 117;
            }
            pos = new Vector3(col * 117 - 238, currY + ((nextY - currY) * lerp));
            pos += bossOffset;
        }

        transform.anchoredPosition = pos;
        return wallDamage;
    }
    /// <summary>
    /// 受击通知
    /// </summary>
    /// <param name="bullet"></param>
    public void Hurt(Bullet bullet) {
        blood -= bullet.damage;
        blood = blood < 0 ? 0 : blood;
        // The ratio uses the current max, so after SetBlood the bar is relative to the new value.
        slider.value = blood / maxBlood;
        text.text = blood.ToString();

        if (blood <= 0)
        {
            //死亡效果
            slider.gameObject.SetActive(false);
            textHurt.text = string.Empty;
            textHurtTime = -1;

            Config.CfgMonster monster = Config.CfgMonster.Get(monsterCfgId);
            // Config type 1 plays one death sound and every other type plays another; types above
            // 1 also get the larger money effect.
            if (monster.type == 1)
            {
                SoundSystem.Instance.PlayFight("hit_02", 0, 0);
            }
            else
            {
                SoundSystem.Instance.PlayFight("hit_03", 0, 0);
            }
            VFXManager.Instance.PlayAt("Effect/ef_hit02", transform, Vector3.zero);

            // Gold is based on the maximum HP, not the damage dealt, and goes to both the saved
            // total and this level's tally.
            int getGold = GameMath.GetGold(this.maxBlood);
            GameManager.Instance.goldNum += getGold;
            GameManager.Instance.currLevelGetGoldNum += getGold;

            GamePanel panelGame = UIManager.Instance.FindScene<GamePanel>();
            panelGame.ShowAddMoneyEffect(pos, monster.type > 1);
        }
        else
        {
            //受击效果
            animation.Play("Box");
            textHurt.text = "-" + bullet.damage;
            textHurtTime = 0.3f;
            SoundSystem.Instance.PlayFight("hit_01", 0, 0);
            // The hit effect is offset from the centre by one radius toward the bullet's world
            // position.
            Vector3 dir = bullet.transform.position - transform.position;
            VFXManager.Instance.PlayAt("Effect/ef_hit01", this.transform, dir.normalized * this.radius);
        }
    }

    public void Update(float delta)
    {
        if (blood <= 0 && alpha > 0)
        {
            // Fading runs at 2 units per second, so a fade from full alpha takes 0.5 seconds.
            alpha -= delta * 2;
            color.a = alpha;
            img.color = color;
        }
        else if(blood > 0 && alpha < 1)
        {
            alpha += delta * 2;
            if (alpha >= 1) {
                slider.gameObject.SetActive(true);
            }
        }

        //受击效果完事
        if (textHurtTime > 0)
        {
            textHurtTime -= delta;
            if (textHurtTime > 0) {
                // The scale grows as the timer runs down: 0.3 left gives 1.0, and 0.1 left gives
                // 1.2.
                transTextHurt.localScale = Vector3.one * (1.3f - textHurtTime);
            }
            else {
                textHurt.text = string.Empty;
            }
        }

        color.a = alpha;
        img.color = color;
    }
    
}
