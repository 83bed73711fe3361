// Stands in for the "Game" scene (build index 8): the battle board, both hands, the HUD, the result and treasure screens, and their prefabs.
// Animation events: the result screen's clip calls BoardManager.PlayResultSe, the start and turn banners' GameInfo.NetPlaySetReady, the league result's StartBukunAnimation (OnClip).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using static Player.Scenes.SceneKit;

namespace Player.Scenes
{
    public static class GameScene
    {
        public static readonly SceneSpec Spec = new SceneSpec { Name = "Game", BuildIndex = 8, Build = Build };

        /// <summary>Stands in for the hand card's EventTrigger entry "Pointer Down → HandItem.Click": a press selects the card.</summary>
        public sealed class PointerDownEvent : MonoBehaviour, IPointerDownHandler
        {
            public UnityEvent onDown = new UnityEvent();
            public void OnPointerDown(PointerEventData eventData) => onDown.Invoke();
        }

        /// <summary>
        /// Each sprite made here is given only a name and no texture; Unity's Sprite has no public
        /// constructor, and is made with Sprite.Create from a texture or loaded as an asset.
        /// </summary>
        static Sprite Art(string name) => new Sprite { name = name };

        static SpriteRenderer Renderer(string name, GameObject parent, string sprite, bool active = true) => Renderer(Obj(name, parent, active), sprite);

        static SpriteRenderer Renderer(GameObject on, string sprite, bool enabled = true)
        {
            var r = on.AddComponent<SpriteRenderer>();
            r.sprite = Art(sprite);
            r.enabled = enabled;
            return r;
        }

        /// <summary>A flip-book that plays its few frames once and switches itself off.</summary>
        static EffectAnimation Effect(GameObject go)
        {
            var e = go.AddComponent<EffectAnimation>();
            Set(e, "spriteRenderer", go.AddComponent<SpriteRenderer>());
            Set(e, "paranoidList", new List<EffectAnimation.Paranoid> { new EffectAnimation.Paranoid(), new EffectAnimation.Paranoid(), new EffectAnimation.Paranoid() });
            return e;
        }

        static GameObject OneShot(string name, GameObject parent, float seconds)
        {
            var go = Obj(name, parent, false);
            Engine.OneShot(go, seconds);
            return go;
        }

        static void Build()
        {
            Engine.ExecutionOrder(nameof(GameInfo), -10);
            // the skill effect prefabs under Resources (each a flip-book)
            for (int id = 1; id <= 24; id++)
                foreach (var extra in new[] { "", "_1" })
                    Effect(Engine.Prefab("Skill Effect/Prefabs/Skill Effect " + id + extra));

            var boardRoot = Obj("Board");
            var board = boardRoot.AddComponent<BoardManager>();
            var info = Obj<GameInfo>("GameInfo");
            var hands = Obj<HandManager>("HandManager");
            var ai = Obj<AIManager>("AIManager");
            board.gameInfo = info;
            board.aiManager = ai;
            hands.boardManager = board;
            ai.boardManager = board;
            Set(info, "boardManager", board);
            Set(board, "handManager", hands);

            // ---- the board: camera, models, the square and unit templates ----
            Set(board, "targetCamera", Obj<Camera>("Camera", boardRoot));
            var models = Obj("Models", boardRoot);
            Set(board, "models", models);
            Set(board, "board2D", Renderer("Board2D", models, "board"));
            Set(board, "baseMassEffect", Square(models));
            Set(board, "baseBoardItem", Unit(models));
            Set(board, "handPiece", Obj<SpriteRenderer>("HandPiece", models));

            var canvas = Obj("Canvas");

            // ---- the HUD ----
            var header = Obj("Header", canvas);
            Set(info, "turnText", Obj<Text>("Turn", header));
            Set(info, "whiteText", Obj<Text>("PlayerMass", header));
            Set(info, "blackText", Obj<Text>("EnemyMass", header));
            Set(info, "enemyName", Obj<Text>("EnemyName", header));
            Set(info, "headerCharacter", Obj<Image>("EnemyLeader", header));
            Set(info, "headerInfo", Obj<UnitInfoDialog>("EnemyInfo", header, false));
            Set(info, "timeBar", Obj<Image>("TimeBar", header));
            Set(info, "restTimeText", Obj<Text>("RestTime", header));
            Set(info, "timeBarSpriteWhite", Art("timebar_myturn"));
            Set(info, "timeBarSpriteBlack", Art("timebar_enemyturn"));
            var speed = Button("Speed", header, info.ChangeSpeed);
            Set(info, "speedImage", speed.gameObject.AddComponent<Image>());
            Set(info, "gameSpeedText", Obj<Text>("Text", speed.gameObject));
            var speedSprites = new Sprite[(int)GameInfo.GameSpeed.Max];
            for (int i = 0; i < speedSprites.Length; i++) speedSprites[i] = Art("speed_" + (GameInfo.GameSpeed)i);
            Set(info, "speedSprite", speedSprites);
            var menu = Obj("Menu", canvas, false);
            Set(board, "menuObject", menu);
            Button("Menu", header, () => menu.SetActive(true));
            Button("Resign", menu, () => { menu.SetActive(false); info.Resign(); });
            Button("Close", menu, () => menu.SetActive(false));
            var kifu = Obj("Kifu", header, false);
            Button("Next", kifu, board.KifuNext);
            Button("Prev", kifu, () => board.KifuPrev(false));
            Set(info, "normalModeActiveObjes", new[] { speed.gameObject });
            Set(info, "movieModeActiveObjes", new[] { kifu });

            // ---- the hands ----
            Set(hands, "baseHandItemPlayer", Card("Hand", Obj("PlayerHand", canvas)));
            Set(hands, "baseHandItemEnemy", Card("Hand", Obj("EnemyHand", canvas)));

            // ---- the animations the flow waits on ----
            var gameStart = OneShot("GameStart", canvas, 1f);
            Set(info, "gameStartAnimation", gameStart);
            Set(info, "tutorialGameStartAnimation", OneShot("TutorialGameStart", canvas, 1f));
            var turnDialog = OneShot("TurnDialog", canvas, 0.8f);
            Set(info, "turnDialogAnimation", turnDialog);
            // the online match's ready mark at the end of the start and turn banners
            OnClip(gameStart, null, info.NetPlaySetReady);
            OnClip(turnDialog, null, info.NetPlaySetReady);
            Set(info, "animationTurnImage", Obj<Image>("Round", turnDialog));
            Set(info, "attackImage", Obj<Image>("Side", turnDialog));
            Set(info, "attackPlayerSprite", Art("turn_player"));
            Set(info, "attackEnemySprite", Art("turn_enemy"));
            var rounds = new List<Sprite>();
            for (int i = 1; i <= GameInfo.TurnMax; i++) rounds.Add(Art("round_" + i));
            Set(info, "animationTurnSpriteList", rounds);
            Set(info, "turnAnimationWhite", Obj<Animator>("PlayerTurn", turnDialog));
            Set(info, "turnAnimationBlack", Obj<Animator>("EnemyTurn", turnDialog));
            foreach (var kind in new[] { "battle", "pursue" })
            {
                var dialog = OneShot(kind == "battle" ? "BattleStart" : "PursueStart", canvas, 0.8f);
                var layout = dialog.AddComponent<GridLayoutGroup>();
                var defenders = new List<Image>();
                for (int i = 0; i < 10; i++) defenders.Add(Obj<Image>("Defender" + i, dialog, false));
                Set(info, kind + "StartDialogAnimation", dialog.AddComponent<Animator>());
                Set(info, kind + "StartLayout", layout);
                Set(info, kind + "DialogAttackChara", Obj<Image>("Attacker", dialog));
                Set(info, kind + "DialogDefenceCharaList", defenders);
            }
            var cutIn = Obj("CutIn", canvas, false);
            Set(board, "cutInObject", cutIn);
            Set(board, "cutInUnit", Obj<Image>("Unit", cutIn));
            Set(board, "cutInText", Obj<Text>("Skill", cutIn));
            var popups = Obj("Popups", canvas);
            foreach (var kind in new[] { "damage", "recover" })
            {
                var popup = OneShot(kind == "damage" ? "Damage" : "Recover", popups, 0.5f);
                var anim = popup.AddComponent<DamageAnimation>();
                Set(anim, "damageText", Obj<Text>("Text", popup));
                Set(info, kind + "Animation", anim);
            }
            Set(info, "notificationEffect", Obj("Notification", canvas, false));

            // ---- the unit detail window (open while the finger stays on the unit) ----
            var mini = Obj<MiniStatusWindow>("MiniStatusWindow", canvas, false);
            var m = mini.gameObject;
            Set(mini, "image", Obj<Image>("Face", m));
            Set(mini, "typeImage", Obj<Image>("Piece", m));
            Set(mini, "areaImage", Obj<Image>("Area", m));
            Set(mini, "nameText", Obj<Text>("Name", m));
            Set(mini, "levelText", Obj<Text>("Level", m));
            Set(mini, "limitText", Obj<Text>("Limit", m));
            Set(mini, "hpText", Obj<Text>("Hp", m));
            Set(mini, "atkText", Obj<Text>("Atk", m));
            Set(mini, "skillNameText", Obj<Text>("SkillName", m));
            Set(mini, "skillDescriptionText", Obj<Text>("SkillText", m));
            var none = Obj<Text>("NoStatus", m);
            none.text = "なし";
            Set(mini, "statusEffectText", none);
            var icon = Obj<StatusIcon>("StatusIcon", Obj("StatusIcons", m), false);
            Set(icon, "image", Obj<Image>("Icon", icon.gameObject));
            Set(icon, "turn", Obj<Text>("Turn", icon.gameObject));
            Set(mini, "statusIcon", icon);
            Set(board, "miniStatusWindow", mini);

            // ---- the result screen, then the treasure (stage) or the tutorial reward ----
            var treasure = Obj<TreasureManager>("Treasure", canvas);
            var result = Obj("Result", canvas, false);
            Set(board, "resultObject", result);
            Set(board, "playerUnitImage", Obj<Image>("PlayerLeader", result));
            Set(board, "enemyUnitImage", Obj<Image>("EnemyLeader", result));
            Set(board, "playerName", Obj<Text>("PlayerName", result));
            Set(board, "enemyName", Obj<Text>("EnemyName", result));
            Set(board, "playerResultImage", Obj<Image>("PlayerResult", result));
            Set(board, "enemyResultImage", Obj<Image>("EnemyResult", result));
            Set(board, "playerMassNumText", Obj<Text>("PlayerMass", result));
            Set(board, "enemyMassNumText", Obj<Text>("EnemyMass", result));
            Set(board, "winSprite", Art("result_win"));
            Set(board, "loseSprite", Art("result_lose"));
            Set(board, "drawSprite", Art("result_draw"));
            OnClip(result, board.PlayResultSe, null);
            Button("Next", result, treasure.Open);

            var root = Obj("TreasureRoot", treasure.gameObject, false);
            Set(treasure, "root", root);
            Set(treasure, "eventName", Obj<Text>("Stage", root));
            Button("Open", root, treasure.NodeCreate);
            var content = Obj("Content", root);
            Set(treasure, "content", content.transform);
            Set(treasure, "nonTreasure", Obj("NoTreasure", root, false));
            var home = Obj<FooterManager>("Home", root);
            home.gameObject.AddComponent<Button>().onClick.AddListener(home.GoHome);
            var jump = Obj<DialogTemp>("JumpDialog", treasure.gameObject);
            jump.dialog = Obj<DialogOpenClose>("Dialog", jump.gameObject, false);
            Set(jump, "texts", new Text[0]);
            var item = Obj<ItemCountInfo>("Item", content);
            Set(item, "text", Obj<Text>("Count", item.gameObject));
            Set(item, "itemImage", Obj<Image>("Image", item.gameObject));
            Set(item, "newFlagObje", Obj("New", item.gameObject, false));
            Set(item, "dialogTemp", jump);
            Set(item, "headerManager", Obj<HeaderManager>("Header", treasure.gameObject, false));
            Set(item, "footerManager", home);
            Set(treasure, "itemCountPrefab", item);
            var reward = Obj<DialogOpenClose>("TutorialReward", treasure.gameObject, false);
            Button("OK", reward.gameObject, treasure.TutorialFinish);
            Set(treasure, "tutorialRewardDialog", reward);
            // the stage version of the rate question over the treasure screen: its check starts as the screen shows
            OnClip(root, HomeDialogs.Rate(root, true).StageRateCheckOn, null);

            var league = Obj("LeagueResult", canvas, false);
            Set(info, "leagueResult", league);
            Set(info, "resultImage", Obj<Image>("Result", league));
            Set(info, "rankImage", Obj<Image>("Rank", league));
            Set(info, "bukunText", Obj<Text>("Bukun", league));
            Set(info, "addBukunText", Obj<Text>("AddBukun", league));
            Set(info, "upBorderText", Obj<Text>("UpBorder", league));
            Set(info, "downBorderText", Obj<Text>("DownBorder", league));
            var leagueReward = Obj("Reward", league, false);
            Set(info, "rewardObject", leagueReward);
            Set(info, "addCoinText", Obj<Text>("Coin", leagueReward));
            Set(info, "addSoulText", Obj<Text>("Soul", leagueReward));
            OnClip(league, info.StartBukunAnimation, null);
            var leagueHome = Obj<FooterManager>("Home", league);
            leagueHome.gameObject.AddComponent<Button>().onClick.AddListener(leagueHome.GoHome);

            // ---- the tutorial's hints: a hint closes on OK and marks the square to drop the picked card on (a tap on the mark places it) ----
            var tutorial = Obj("TutorialDialog", canvas, false);
            Set(board, "tutorialDialog", tutorial);
            var hints = new GameObject[4];
            for (int i = 0; i < 2; i++)
            {
                var hint = Obj("Hint" + (i + 1), tutorial, false);
                var marker = Obj("Marker" + (i + 1), tutorial, false);
                Obj<Text>("Text", hint).text = i == 0 ? "この駒を光っているマスへドラッグしよう" : "もう一度、駒を光っているマスへドラッグしよう";
                Button("OK", hint, () => { hint.SetActive(false); marker.SetActive(true); });
                int index = i + 1;
                marker.AddComponent<Button>().onClick.AddListener(() => { board.TutorialAction(index); if (board.nowAnimation) marker.SetActive(false); });
                (hints[i], hints[i + 2]) = (hint, marker);
            }
            Set(board, "tutorialObjes", hints);
        }

        /// <summary>The square template: its marks (enabled by the code) on the square, the territory colour, the enemy cover and the flag as children.</summary>
        static MassEffect Square(GameObject models)
        {
            var me = Obj<MassEffect>("Mass", models);
            var go = me.gameObject;
            go.AddComponent<Collider>();
            Set(me, "canPutSprite", Renderer(go, "canPut"));
            Set(me, "cantPutSprite", Renderer(go, "cantPut", false));
            Set(me, "coverSprite", Renderer(go, "cover", false));
            Set(me, "playerAttackCoverSprite", Renderer(go, "attackCover", false));
            Set(me, "attackTargetSprite", Renderer(go, "attackTarget", false));
            Set(me, "cover1Sprite", Art("cover_yellow"));
            Set(me, "cover2Sprite", Art("cover_green"));
            Set(me, "animations", go);
            var area = Renderer("Area", go, "area", false);
            Set(me, "colorSprite", area);
            Set(me, "colorSpriteAnimator", area.gameObject.AddComponent<Animator>());
            Set(me, "enemyAttackCoverSprite", Renderer("EnemyCover", go, "enemyCover", false));
            var flag = OneShot("Flag", go, 0.3f);
            Set(me, "flagAnimator", flag.AddComponent<Animator>());
            Set(me, "flagUpImage", flag.AddComponent<SpriteRenderer>());
            Set(me, "flagDownImage", flag.AddComponent<SpriteRenderer>());
            Set(me, "flagUpPlayerSprite", Art("flag_player"));
            Set(me, "flagDownPlayerSprite", Art("flag_player_pole"));
            Set(me, "flagUpEnemySprite", Art("flag_enemy"));
            Set(me, "flagDownEnemySprite", Art("flag_enemy_pole"));
            return me;
        }

        /// <summary>The unit template: its art, piece icon and HP bar, the attack, promotion and arrow animations.</summary>
        static BoardItem Unit(GameObject models)
        {
            var bi = Obj<BoardItem>("Unit", models);
            var go = bi.gameObject;
            go.AddComponent<Collider>();
            Set(bi, "spriteRenderer", go.AddComponent<SpriteRenderer>());
            Set(bi, "disp", go);
            Set(bi, "baseAnimator", go.AddComponent<Animator>());
            Set(bi, "animator", go.AddComponent<Animator>());
            Set(bi, "pieceTypeIcon", Obj<SpriteRenderer>("Piece", go));
            Set(bi, "hpBar", Obj<SpriteRenderer>("Hp", go));
            Set(bi, "gaugeGreen", Art("hp_green"));
            Set(bi, "gaugeRed", Art("hp_red"));
            Set(bi, "nariIcon", Obj<SpriteRenderer>("Promoted", go, false));
            Set(bi, "skillIcon", Obj<SpriteRenderer>("StatusIcon", go, false));
            Set(bi, "normalAttack", Effect(Obj("Attacked", go, false)));
            Set(bi, "nariEffectAnimation", OneShot("Promote", go, 0.5f));
            Set(bi, "animations", Obj("Effects", go));
            foreach (var side in new[] { "player", "enemy" })
            {
                var rot = Obj(side == "player" ? "ArrowPlayer" : "ArrowEnemy", go, false);
                Set(bi, side + "ArrowRot", rot);
                Set(bi, side + "ArrowSprite", Obj<SpriteRenderer>("Arrow", rot));
            }
            Set(bi, "arrowAnimation", OneShot("ArrowAnimation", go, 0.3f));
            return bi;
        }

        /// <summary>The hand card template: a press selects it (Click), a double tap opens the unit detail.</summary>
        static HandItem Card(string name, GameObject hand)
        {
            var card = Obj<HandItem>(name, hand);
            var go = card.gameObject;
            Set(card, "canvasGroup", go.AddComponent<CanvasGroup>());
            Set(card, "button", go.AddComponent<ButtonExtention>());
            go.AddComponent<PointerDownEvent>().onDown.AddListener(card.Click);
            Set(card, "image", Obj<Image>("Chara", go));
            Set(card, "pieceImage", Obj<Image>("Piece", go));
            Set(card, "areaImage", Obj<Image>("Area", go));
            Set(card, "hpText", Obj<Text>("Hp", go));
            Set(card, "atkText", Obj<Text>("Atk", go));
            return card;
        }
    }
}
