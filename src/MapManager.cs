using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System;

/// <summary>
/// Manages the map for where players select current level to play
/// </summary>
public class MapManager : MonoBehaviour
{
	/// <summary>
	/// Mapmanager instance
	/// </summary>
	internal static MapManager instance;

	/// <summary>
	/// Dictionary for the screen drag bounds for each map
	/// </summary>
	private Dictionary<mapTypes, Vector2[]> mapDragLimits = new Dictionary<mapTypes, Vector2[]>();

	/// <summary>
	/// Dictionary for level buttons by level number
	/// </summary>
	internal Dictionary<int, ButtonController> levelButtons = new Dictionary<int, ButtonController>();

	/// <summary>
	/// Dictionary for path level buttons by level
	/// </summary>
	internal Dictionary<int, ButtonController> pathButtons = new Dictionary<int, ButtonController>();

	/// <summary>
	/// Dictionary for level unlock buttons by level
	/// </summary>
	internal Dictionary<int, ButtonController> unlockButtons = new Dictionary<int, ButtonController>();

	/// <summary>
	/// Dictionary for travel buttons by level
	/// </summary>
	internal Dictionary<int, ButtonController> travelButtons = new Dictionary<int, ButtonController>();

	/// <summary>
	/// Int for the required time before a level can be temporarily unlocked for a player
	/// </summary>
	private int levelUnlockTime = 86400 * 5;

	/// <summary>
	/// Transform reference for the last unlocked continent
	/// </summary>
	internal Transform continentUnlockButtons;

	/// <summary>
	/// MapType enumerator for current map displayed
	/// </summary>
	internal mapTypes currentMap;

	/// <summary>
	/// Renderer reference for screen fade object
	/// </summary>
	public Renderer mapFadeScreen;

	/// <summary>
	/// Animation referenance for map menu top bar
	/// </summary>
	public Animation mapMenuTopBar;

	/// <summary>
	/// Animation referenance for map menu bottom bar
	/// </summary>
	public Animation mapMenuBottomBar;

	/// <summary>
	/// Transform reference for map menu
	/// </summary>
	public Transform mapMenu;

	/// <summary>
	/// Transform reference for map fog
	/// </summary>
	public Transform mapFog;

	/// <summary>
	/// Transform reference for normal map
	/// </summary>
	public Transform map;

	/// <summary>
	/// Collider references for normal map
	/// </summary>
	public BoxCollider mapCollider;

	/// <summary>
	/// Transform reference for winter map
	/// </summary>
	public Transform mapWinter;

	/// <summary>
	/// Collider reference for winter map
	/// </summary>
	public BoxCollider mapWinterCollider;

	/// <summary>
	/// Transform reference for winter map fog
	/// </summary>
	public Transform mapWinterFog;

	/// <summary>
	/// Transform reference for map buttons
	/// </summary>
	public Transform mapButtons;

	/// <summary>
	/// Transform reference for map buttons
	/// </summary>
	public Transform mapButton;

	/// <summary>
	/// Transform reference for continent 2
	/// </summary>
	public Transform continent2;

	/// <summary>
	/// Transform reference for continent 3
	/// </summary>
	public Transform continent3;

	/// <summary>
	/// Transform reference for continent 4
	/// </summary>
	public Transform continent4;

	/// <summary>
	/// Animation reference for map axe
	/// </summary>
	public Animation mapAxeAnim;

	/// <summary>
	/// Renderer referenance for map dot
	/// </summary>
	public Renderer mapDot;

	/// <summary>
	/// ButtonController reference for level button prefab
	/// </summary>
	public ButtonController levelButtonPrefab;

	/// <summary>
	/// Transform reference for coming soon window
	/// </summary>
	public Transform comingSoonWindow;

	/// <summary>
	/// Transform reference for unlock levels window
	/// </summary>
	public Transform unlockLevelsWindow;

	/// <summary>
	/// TextMesh reference for unlock levels time text
	/// </summary>
	public TextMesh unlockLevelsTimerText;

	/// <summary>
	/// Renderer reference for unlock levels time text
	/// </summary>
	public Renderer unlockLevelsTimerRenderer;

	/// <summary>
	/// Renderer reference for unlock levels time text
	/// </summary>
	public Renderer unlocklevelsSaveTreesRenderer;

	/// <summary>
	/// TextMesh reference for unlock levels tree amount text
	/// </summary>
	public TextMesh unlockLevelsTreesAmount;

	/// <summary>
	/// Renderer reference for unlock levels tree amount text
	/// </summary>
	public Renderer unlockLevelsTreesAmountRenderer;
	
	/// <summary>
	/// Renderer reference for unlock levels tree amount text
	/// </summary>
	public Renderer unlockLevelsBuyAmountRenderer;
	
	/// <summary>
	/// ButtonController reference for currently pressed locked level button
	/// </summary>
	internal ButtonController levelButtonToUnlock;

	/// <summary>
	/// Boolean check for t check if a unlock came back from facebook
	/// </summary>
	internal bool facebookCallback = false;

	/// <summary>
	/// Dictionary with a Vector3 position for camera focus being on a button
	/// </summary>
	private Dictionary<mapTypes, Vector3> mapFocusButtonPos = new Dictionary<mapTypes, Vector3>();

	/// <summary>
	/// Color done dot
	/// </summary>
	private static readonly Color dotColorDone = new Color(0.2f, 0.5f, 0f, 0.7f);

	/// <summary>
	/// Color new dot
	/// </summary>
	private static readonly Color dotColorNew = new Color(1f, 0.1f, 0.05f, 0.8f);
	
	/// <summary>
	/// Color unlock normal dot
	/// </summary>
	private static readonly Color dotColorUnlockNormal = new Color(1f, 1f, 1f, 0.5f);
	
	/// <summary>
	/// Color unlock winter dot
	/// </summary>
	private static readonly Color dotColorUnlockWinter = new Color(1f, 1f, 1f, 0.55f);

	/// <summary>
	/// List of current connections for map dots
	/// </summary>
	private List<string> dotConnections = new List<string>();

	/// <summary>
	/// Array with all the level positions
	/// </summary>
	internal static readonly Vector2[] levelPos = {
		new Vector2(0f, 0f), //0
		new Vector2(-9.65f, -5.6f), //1
		new Vector2(-7.6f, -5.1f), //2
		new Vector2(-5.6f, -5.5f), //3
		new Vector2(-3.5f, -5.3f), //4
		new Vector2(-3.3f, -3.5f), //5
		new Vector2(-7.4f, -3f), //6
		new Vector2(-5.25f, -3.3f), //7
		new Vector2(-9.6f, -2.7f), //8
		new Vector2(-11.8f, -2.7f), //9
		new Vector2(-11.5f, -0.7f), //10
		new Vector2(-9.3f, -0.4f), //11
		new Vector2(-5.3f, -1.4f), //12
		new Vector2(-7.4f, -0.8f), //13
		new Vector2(-3.3f, -0.9f), //14
		new Vector2(-4.8f, 0.4f), //15
		new Vector2(-6.4f, 1.24f), //16
		new Vector2(-8.05f, 2.05f), //17
		new Vector2(-10.02f, 1.75f), //18
		new Vector2(-12.03f, 2f), //19
		new Vector2(-9.8f, 3.7f), //20
		new Vector2(-12f, 4f), //21
		new Vector2(-7.6f, 4f), //22
		new Vector2(-11.95f, 6f), //23
		new Vector2(-9.95f, 6.3f), //24
		new Vector2(-7.95f, 5.9f), //25
		new Vector2(-6.07f, 6.22f), //26
		new Vector2(-4.11f, 6.23f), //27
		new Vector2(-2.22f, 5.5f), //28
		new Vector2(-0.22f, 5.17f), //29
		new Vector2(-0.65f, 3.2f), //30
		new Vector2(-2.6f, 2.9f), //31
		new Vector2(1.65f, 5.67f), //32
		new Vector2(3.62f, 5.83f), //33
		new Vector2(5.6f, 5.6f), //34
		new Vector2(7.55f, 5.7f), //35
		new Vector2(9.53f, 5.2f), //36
		new Vector2(11.47f, 5.2f), //37
		new Vector2(12.04f, 3.37f), //38
		new Vector2(8.25f, 3.7f), //39
		new Vector2(10.12f, 2.88f), //40
		new Vector2(6.31f, 3.6f), //41
		new Vector2(2.44f, 4f), //42
		new Vector2(4.38f, 3.6f), //43
		new Vector2(12f, 1.5f), //44
		new Vector2(11.74f, -0.6f), //45
		new Vector2(9.87f, 0.93f), //46
		new Vector2(6.03f, 1.6f), //47
		new Vector2(7.92f, 1.5f), //48
		new Vector2(4.03f, 1.7f), //49
		new Vector2(2.09f, 2f), //50
		new Vector2(8.2f, -0.5f), //51
		new Vector2(4.14f, -0.4f), //52
		new Vector2(2.19f, -1f), //53
		new Vector2(0.12f, 1.3f), //54
		new Vector2(6.09f, -0.8f), //55
		new Vector2(0f, -0.87f), //56
		new Vector2(9.6f, -2.1f), //57
		new Vector2(7.4f, -2.47f), //58
		new Vector2(5.22f, -2.7f), //59
		new Vector2(3.3f, -2.55f), //60
		new Vector2(1.3f, -3.5f), //61
		new Vector2(2.9f, -4.8f), //62
		new Vector2(4.77f, -5.2f), //63
		new Vector2(6.61f, -4.55f), //64
		new Vector2(8.48f, -4.8f), //65
		new Vector2(10.36f, -4.31f) //66
	};

	/// <summary>
	/// Array with all normal level connections
	/// </summary>
	internal static readonly int[][] levelPath = {
		new int[] {}, //0
		new int[] {2}, //1
		new int[] {1, 3, 6}, //2
		new int[] {4}, //3
		new int[] {3, 5}, //4
		new int[] {4, 7}, //5
		new int[] {2, 7, 8}, //6
		new int[] {5, 6, 12}, //7
		new int[] {6, 9}, //8
		new int[] {8, 10}, //9
		new int[] {9, 11}, //10
		new int[] {10, 13}, //11
		new int[] {7, 13, 14}, //12
		new int[] {11, 12}, //13
		new int[] {12, 15}, //14
		new int[] {14, 16}, //15
		new int[] {15, 17}, //16
		new int[] {16, 18}, //17
		new int[] {17, 19, 20}, //18
		new int[] {18}, //19
		new int[] {18, 21, 22}, //20
		new int[] {20, 23}, //21
		new int[] {20, 25}, //22
		new int[] {21, 24}, //23
		new int[] {23, 25}, //24
		new int[] {22, 24, 26}, //25
		new int[] {25, 27}, //26
		new int[] {26, 28}, //27
		new int[] {27, 29}, //28
		new int[] {28, 30, 32}, //29
		new int[] {29, 31}, //30
		new int[] {30}, //31
		new int[] {29, 33, 42}, //32
		new int[] {32, 34}, //33
		new int[] {33, 35}, //34
		new int[] {34, 36, 39}, //35
		new int[] {35, 37}, //36
		new int[] {36, 38}, //37
		new int[] {37, 40}, //38
		new int[] {35, 40, 41}, //39
		new int[] {38, 39, 44}, //40
		new int[] {39, 43, 47}, //41
		new int[] {32, 43}, //42
		new int[] {41, 42}, //43
		new int[] {40, 45, 46}, //44
		new int[] {44}, //45
		new int[] {44, 48}, //46
		new int[] {41, 48, 49}, //47
		new int[] {46, 47, 51}, //48
		new int[] {47, 50, 52}, //49
		new int[] {49, 54}, //50
		new int[] {48, 55, 57}, //51
		new int[] {49, 53, 55}, //52
		new int[] {52, 56}, //53
		new int[] {50, 56}, //54
		new int[] {51, 52}, //55
		new int[] {53, 54}, //56
		new int[] {51, 58}, //57
		new int[] {57, 59}, //58
		new int[] {58, 60}, //59
		new int[] {59, 61}, //60
		new int[] {60, 62}, //61
		new int[] {61, 63}, //62
		new int[] {62, 64}, //63
		new int[] {63, 65}, //64
		new int[] {64, 66}, //65
		new int[] {65} //66
	};

	/// <summary>
	/// Array for winter level positions
	/// </summary>
	internal static readonly Vector2[] levelWinterPos = {
		new Vector2(7.54f, 9.92f), //1
		new Vector2(8.97f, 12.1f), //2
		new Vector2(10.5f, 9.37f), //3
		new Vector2(7.3f, 7.49f), //4
		new Vector2(11.51f, 13.09f), //5
		new Vector2(12.1f, 7.67f), //6
		new Vector2(8.26f, 5.35f), //7
		new Vector2(6.47f, 3.86f), //8
		new Vector2(4.3f, 4.91f), //9
		new Vector2(13.99f, 12.05f), //10
		new Vector2(9.97f, 4.01f), //11
		new Vector2(11.95f, 5.53f), //12
		new Vector2(13.93f, 9.34f), //13
		new Vector2(16.19f, 10.62f), //14
		new Vector2(13.72f, 4.26f), //15
		new Vector2(16.61f, 12.83f), //16
		new Vector2(15.48f, 2.95f), //17
		new Vector2(15.88f, 5.43f), //18
		new Vector2(18.08f, 9.19f), //19
		new Vector2(20.7f, 10.3f), //20
		new Vector2(20.32f, 7.89f), //21
		new Vector2(19.47f, 6.12f), //22
		new Vector2(20.14f, 12.25f), //23
		new Vector2(19.94f, 4.19f), //24
		new Vector2(22.09f, 13.33f), //25
		new Vector2(21.47f, 2.68f), //26
		new Vector2(22.91f, 4.73f), //27
		new Vector2(24.54f, 13.39f), //28
		new Vector2(22.63f, 7.33f), //29
		new Vector2(24.51f, 8.69f), //30
		new Vector2(25.14f, 3.51f), //31
		new Vector2(26.89f, 13.52f), //32
		new Vector2(24.86f, 10.94f), //33
		new Vector2(27.08f, 2.56f), //34
		new Vector2(26.96f, 8.14f), //35
		new Vector2(28.51f, 11.42f), //36
		new Vector2(29.28f, 9.32f), //37
		new Vector2(32.73f, 9.55f), //38
		new Vector2(34.8f, 12.12f), //39
		new Vector2(37.4f, 13.2f), //40
		new Vector2(36.98f, 10.68f), //41
		new Vector2(40.05f, 13.62f), //42
		new Vector2(38.64f, 8.92f), //43
		new Vector2(42.36f, 13.12f), //44
		new Vector2(41.22f, 9.76f), //45
		new Vector2(43.53f, 11.07f), //46
		new Vector2(37.93f, 6.67f), //47
		new Vector2(40.1f, 5.75f), //48
		new Vector2(35.76f, 4.98f), //49
		new Vector2(37.76f, 3.38f), //50
		new Vector2(42.71f, 6.08f), //51
		new Vector2(45.92f, 11.63f), //52
		new Vector2(43.4f, 8.16f), //53
		new Vector2(42.95f, 4.1f), //54
		new Vector2(45.3f, 3.17f), //55
		new Vector2(45.65f, 5.79f), //56
		new Vector2(47.02f, 7.87f), //57
		new Vector2(48.25f, 5.2f), //58
		new Vector2(49.57f, 7.74f), //59
		new Vector2(50.86f, 9.44f), //60
		new Vector2(50.67f, 4.53f), //61
		new Vector2(52.58f, 10.82f), //62
		new Vector2(52.96f, 3.53f), //63
		new Vector2(51.94f, 6.2f), //64
		new Vector2(50.56f, 12.03f), //65
		new Vector2(54.95f, 4.68f), //66
		new Vector2(52.8f, 13.25f), //67
		new Vector2(55.17f, 13.2f), //68
		new Vector2(56.67f, 6.59f), //69
		new Vector2(56.77f, 11.17f), //70
		new Vector2(55.54f, 9.31f), //71
		new Vector2(58.03f, 8.06f), //72
		new Vector2(58.56f, 5.17f), //73
		new Vector2(58.89f, 2.87f), //74
		new Vector2(62.06f, 3.71f), //75
		new Vector2(65.19f, 3.11f), //76
		new Vector2(66.8f, 5.24f), //77
		new Vector2(67.87f, 3.02f), //78
		new Vector2(68.83f, 6.33f), //79
		new Vector2(70.57f, 3.17f), //80
		new Vector2(71.05f, 7.38f), //81
		new Vector2(72.39f, 4.57f), //82
		new Vector2(70.2f, 9.49f), //83
		new Vector2(74.25f, 5.88f), //84
		new Vector2(74.67f, 3.25f), //85
		new Vector2(71.8f, 11.06f), //86
		new Vector2(74.85f, 7.96f), //87
		new Vector2(77.06f, 3.26f), //88
		new Vector2(74.11f, 10.2f), //89
		new Vector2(78.2f, 5.02f), //90
		new Vector2(77.52f, 6.99f), //91
		new Vector2(75.9f, 11.62f), //92
		new Vector2(74.17f, 13.27f), //93
		new Vector2(71.95f, 13.89f), //94
		new Vector2(69.63f, 13.47f), //95
		new Vector2(78.06f, 12.1f), //96
		new Vector2(80.57f, 12.93f), //97
		new Vector2(79.2f, 9.77f), //98
		new Vector2(81.74f, 9.46f), //99
		new Vector2(83.19f, 13.07f), //100
		new Vector2(82.85f, 7.18f), //101
		new Vector2(86.22f, 11.23f), //102
		new Vector2(85.64f, 13.5f), //103
		new Vector2(82.28f, 4.82f), //104
		new Vector2(84.25f, 10.04f), //105
		new Vector2(83.79f, 3f), //106
		new Vector2(88.79f, 9.65f), //107
		new Vector2(88.2f, 13.27f), //108
		new Vector2(86.27f, 3.11f), //109
		new Vector2(88.84f, 3.84f), //110
		new Vector2(89.83f, 11.43f), //111
		new Vector2(86.42f, 5.4f), //112
		new Vector2(87.1f, 7.9f), //113
		new Vector2(91.76f, 9.82f), //114
		new Vector2(95f, 9.95f), //115
		new Vector2(97.72f, 12.13f), //116
		new Vector2(99.75f, 10.6f), //117
		new Vector2(100.08f, 13.42f), //118
		new Vector2(99.43f, 8.19f), //119
		new Vector2(102.83f, 13.49f), //120
		new Vector2(102.44f, 8.13f), //121
		new Vector2(105.57f, 13.03f), //122
		new Vector2(104.38f, 10.55f), //123
		new Vector2(106.09f, 8.64f), //124
		new Vector2(107.97f, 12.15f), //125
		new Vector2(104.54f, 6.45f), //126
		new Vector2(110.67f, 12.94f), //127
		new Vector2(104.35f, 3.6f), //128
		new Vector2(101.29f, 3.98f), //129
		new Vector2(106.81f, 2.73f), //130
		new Vector2(98.82f, 2.7f), //131
		new Vector2(97.1f, 3.86f), //132
		new Vector2(108.83f, 8.33f), //133
		new Vector2(111.03f, 7.85f), //134
		new Vector2(109.73f, 5.62f), //135
		new Vector2(113.34f, 9.03f), //136
		new Vector2(111.63f, 3.03f), //137
		new Vector2(115.87f, 9.93f), //138
		new Vector2(116.82f, 12.1f), //139
		new Vector2(114.88f, 3.34f), //140
		new Vector2(114.58f, 13.36f), //141
		new Vector2(117.75f, 3.11f), //142
		new Vector2(117.92f, 8.27f), //143
		new Vector2(114.07f, 5.69f), //144
		new Vector2(119.56f, 5.8f), //145
		new Vector2(120.4f, 2.26f), //146
		new Vector2(119.19f, 13.14f), //147
		new Vector2(121.45f, 11.16f), //148
		new Vector2(122.23f, 8.62f), //149
		new Vector2(125.91f, 7.66f)   //150
	};

	/// <summary>
	/// Array with all winter level connections
	/// </summary>
	internal static readonly int[][] levelWinterPath = {
		new int[] { 68, 69, 70 }, //0
		new int[] { 67, 71 }, //1
		new int[] { 67, 72 }, //2
		new int[] { 67, 73 }, //3
		new int[] { 68, 76 }, //4
		new int[] { 69, 78, 79 },  //5
		new int[] { 70, 74, 77 }, //6
		new int[] { 75 }, //7
		new int[] { 74 }, //8
		new int[] { 71, 80, 82 }, //9
		new int[] { 73, 78 }, //10
		new int[] { 77, 81 }, //11
		new int[] { 72, 80 }, //12
		new int[] { 76, 79, 85 }, //13
		new int[] { 78, 83, 84 }, //14
		new int[] { 76 }, //15
		new int[] { 81 }, //16
		new int[] { 81 }, //17
		new int[] { 80, 86, 87 }, //18
		new int[] { 85, 89 }, //19
		new int[] { 85, 88, 95 }, //20
		new int[] { 87, 90 }, //21
		new int[] { 86, 91 }, //22
		new int[] { 88, 92 }, //23
		new int[] { 89, 94 }, //24
		new int[] { 90, 93 }, //25
		new int[] { 92, 95, 97 }, //26
		new int[] { 91, 98, 99 }, //27
		new int[] { 87, 93, 96 }, //28
		new int[] { 95, 99, 101 }, //29
		new int[] { 93, 100 }, //30
		new int[] { 94, 102 }, //31
		new int[] { 94, 96 }, //32
		new int[] { 97 }, //33
		new int[] { 96, 103 }, //34
		new int[] { 98, 103 }, //35
		new int[] { 101, 102, 104 }, //36
		new int[] { 103, 105 }, //37
		new int[] { 104, 106, 107 }, //38
		new int[] { 105, 108 }, //39
		new int[] { 105, 109 }, //40
		new int[] { 106, 110 }, //41
		new int[] { 107, 111, 113 }, //42
		new int[] { 108, 112 }, //43
		new int[] { 109, 112, 119 }, //44
		new int[] { 110, 111, 118 }, //45
		new int[] { 109, 114, 115 }, //46
		new int[] { 113, 117 }, //47
		new int[] { 113, 116 }, //48
		new int[] { 115 }, //49
		new int[] { 114, 119, 120, 122 }, //50
		new int[] { 112 }, //51
		new int[] { 111, 117 }, //52
		new int[] { 117, 121 }, //53
		new int[] { 120 }, //54
		new int[] { 117, 123, 124 }, //55
		new int[] { 122, 125 }, //56
		new int[] { 122, 127 }, //57
		new int[] { 123, 126 }, //58
		new int[] { 125, 128 }, //59
		new int[] { 124, 129, 130 }, //60
		new int[] { 126, 131 }, //61
		new int[] { 127, 132 }, //62
		new int[] { 127 }, //63
		new int[] { 128, 133 }, //64
		new int[] { 129, 135 }, //65
		new int[] { 131, 134 }, //66
		new int[] { 133, 136 }, //67
		new int[] { 132, 138, 139 }, //68
		new int[] { 134, 137 }, //69
		new int[] { 136, 138 }, //70
		new int[] { 137, 135 }, //71
		new int[] { 135, 140 }, //72
		new int[] { 139, 141 }, //73
		new int[] { 140, 142 }, //74
		new int[] { 141, 143, 144 }, //75
		new int[] { 142, 145 }, //76
		new int[] { 142, 146 }, //77
		new int[] { 143, 147 }, //78
		new int[] { 144, 148 }, //79
		new int[] { 145, 149 }, //80
		new int[] { 146, 150, 151 }, //81
		new int[] { 147, 152 }, //82
		new int[] { 148, 153 }, //83
		new int[] { 148, 154 }, //84
		new int[] { 149, 155 }, //85
		new int[] { 150, 157 }, //86
		new int[] { 151, 156 }, //87
		new int[] { 152, 153, 158 }, //88
		new int[] { 154, 157 }, //89
		new int[] { 153, 156 }, //90
		new int[] { 155, 159, 162 }, //91
		new int[] { 158, 160 }, //92
		new int[] { 159, 161 }, //93
		new int[] { 160 }, //94
		new int[] { 158, 163, 164 }, //95
		new int[] { 162, 166 }, //96
		new int[] { 162, 165 }, //97
		new int[] { 164, 167, 171 }, //98
		new int[] { 163, 169 }, //99
		new int[] { 165, 170 }, //100
		new int[] { 169, 171 }, //101
		new int[] { 166, 168, 174 }, //102
		new int[] { 167, 172 }, //103
		new int[] { 165, 168 }, //104
		new int[] { 170, 175 }, //105
		new int[] { 177, 179 }, //106
		new int[] { 169, 177 }, //107
		new int[] { 172, 176 }, //108
		new int[] { 175, 178 }, //109
		new int[] { 174, 173, 180 }, //110
		new int[] { 176, 179 }, //111
		new int[] { 173, 178 }, //112
		new int[] { 177, 181 }, //113
		new int[] { 180, 182 }, //114
		new int[] { 181, 183, 184 }, //115
		new int[] { 182, 185 }, //116
		new int[] { 182, 186 }, //117
		new int[] { 183, 187 }, //118
		new int[] { 184, 188 }, //119
		new int[] { 185, 192 }, //120
		new int[] { 186, 189, 191 }, //121
		new int[] { 188, 190 }, //122
		new int[] { 189, 192, 199 }, //123
		new int[] { 188, 193 }, //124
		new int[] { 187, 194 }, //125
		new int[] { 191 }, //126
		new int[] { 192, 195, 196 }, //127
		new int[] { 194, 197 }, //128
		new int[] { 194 }, //129
		new int[] { 195, 198 }, //130
		new int[] { 197 }, //131
		new int[] { 190, 200 }, //132
		new int[] { 199, 201, 202 }, //133
		new int[] { 200, 203 }, //134
		new int[] { 200, 204 }, //135
		new int[] { 201, 206 }, //136
		new int[] { 202, 205, 209 }, //137
		new int[] { 204, 207, 213 }, //138
		new int[] { 203, 208, 210 }, //139
		new int[] { 205 }, //140
		new int[] { 206, 212 }, //141
		new int[] { 204, 211 }, //142
		new int[] { 206 }, //143
		new int[] { 209 }, //144
		new int[] { 208 }, //145
		new int[] { 205, 214 }, //146
		new int[] { 213, 215 }, //147
		new int[] { 214, 216 }, //148
		new int[] { 215 } //149
	};

	/// <summary>
	/// Int for maximum normal levels
	/// </summary>
	private int mapMaxLevel = 216;

	/// <summary>
	/// Dictionary with a each new level that don't have a connection and the current connection it should use
	/// </summary>
	private static Dictionary<int, int> travelPath = new Dictionary<int, int>() { { 5, -1 }, { 67, -2 } };

	/// <summary>
	/// Dictionary with travel positions
	/// </summary>
	private Dictionary<int, Vector2> travelPos = new Dictionary<int, Vector2>() { { -1, new Vector2(-1.4f, -3.1f) }, { -2, new Vector2(5.3f, 10.5f) } };

	/// <summary>
	/// Dictionary with a list of level before you can unlock more levels
	/// </summary>
	private static Dictionary<mapTypes, List<int>> levelLocks = new Dictionary<mapTypes, List<int>>() {
		{mapTypes.normal, new List<int>() { 17, 29, 57 } },
		{mapTypes.winter, new List<int>() { 85, 104, 122, 141, 162, 181, 199, 216 } }
	};

	/// <summary>
	/// Dictionary with a list of trees that are required to unlock a level
	/// </summary>
	private static Dictionary<mapTypes, List<int>> requiredTrees = new Dictionary<mapTypes, List<int>>() {
		{mapTypes.normal, new List<int>() { 40, 75, 155 } },
		{mapTypes.winter, new List<int>() { 40, 90, 130, 180, 230, 275, 320 } }
	};

	/// <summary>
	/// Dictionary with level positions by level number
	/// </summary>
	internal Dictionary<int, Vector2> levelPosDict = new Dictionary<int, Vector2>();

	/// <summary>
	/// Dictionary with level paths by level
	/// </summary>
	internal Dictionary<int, int[]> levelPathDict = new Dictionary<int, int[]>();

	/// <summary>
	/// Dictionary with winter level positions
	/// </summary>
	internal Dictionary<int, Vector2> levelPosWinterDict = new Dictionary<int, Vector2>();

	/// <summary>
	/// Dictionary with winter map level connections
	/// </summary>
	internal Dictionary<int, int[]> levelPathWinterDict = new Dictionary<int, int[]>();

	/// <summary>
	/// Dictionary with connections to all levels on maps by each map type
	/// </summary>
	internal Dictionary<mapTypes, Dictionary<int, Vector2>> levelPositions = new Dictionary<mapTypes, Dictionary<int, Vector2>>();

	/// <summary>
	/// Dictionary with connections to all levels by each map type
	/// </summary>
	internal Dictionary<mapTypes, Dictionary<int, int[]>> levelPaths = new Dictionary<mapTypes, Dictionary<int, int[]>>();

	/// <summary>
	/// Dictionary with map transform by map type
	/// </summary>
	internal Dictionary<mapTypes, Transform> maps = new Dictionary<mapTypes, Transform>();

	/// <summary>
	/// Dictionary with map collider by map type
	/// </summary>
	internal Dictionary<mapTypes, BoxCollider> mapColliders = new Dictionary<mapTypes, BoxCollider>();

	/// <summary>
	/// Dictionary with transform for level buttons by map type
	/// </summary>
	internal Dictionary<mapTypes, Transform> levelButtonsContainers = new Dictionary<mapTypes, Transform>();

	/// <summary>
	/// List with dot 1 renderers
	/// </summary>
	private List<Renderer> dot1Animate = new List<Renderer>();

	/// <summary>
	/// List with dot 2 renderers
	/// </summary>
	private List<Renderer> dot2Animate = new List<Renderer>();

	/// <summary>
	/// List with dot 3 renderers
	/// </summary>
	private List<Renderer> dot3Animate = new List<Renderer>();

	/// <summary>
	/// Dictionary with renderer for dots spawned for each level on map based on their path
	/// </summary>
	private Dictionary<mapTypes, Dictionary<int, List<Renderer>>> levelDotsToAnimate = new Dictionary<mapTypes, Dictionary<int, List<Renderer>>>() {
			{mapTypes.normal, new Dictionary<int, List<Renderer>>() },
			{mapTypes.winter, new Dictionary<int, List<Renderer>>() }
		};

	/// <summary>
	/// Dictionary with new level buttons created by map type
	/// </summary>
	internal Dictionary<mapTypes, Dictionary<int, ButtonController>> levelButtonsToAnimate = new Dictionary<mapTypes, Dictionary<int, ButtonController>>() {
			{mapTypes.normal, new Dictionary<int, ButtonController>() },
			{mapTypes.winter, new Dictionary<int, ButtonController>() }
		};

	/// <summary>
	/// Normal map submarine
	/// </summary>
	public Animation submarineNormal;

	/// <summary>
	/// Winter map submarine
	/// </summary>
	public Animation submarineWinter;

	/// <summary>
	/// Dictionary with a submarine animation reference by map type
	/// </summary>
	private Dictionary<mapTypes, Animation> submarines = new Dictionary<mapTypes, Animation>();

	/// <summary>
	/// Awake this instance
	/// </summary>
	private void Awake()
	{
		// Only the first instance is kept; any later copy destroys itself, so the static reference
		// always points at one manager.
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// On Start
	/// </summary>
	private void Start()
	{
		//Test normal level map path and winter map path
		if (Loader.debugMode)
		{
			// Debug builds check that both path graphs connect from their first level, 1 for
			// normal and 67 for winter.
			var mapTest = new TestMap();
			mapTest.mapPaths = levelPath;
			mapTest.startLevel = 1;
			mapTest.TestMapConnections();

			mapTest = new TestMap();
			mapTest.mapPaths = levelWinterPath;
			mapTest.startLevel = 67;
			mapTest.TestMapConnections();
		}

		//Set dictionary values
		submarines.Add(mapTypes.normal, submarineNormal);
		submarines.Add(mapTypes.winter, submarineWinter);
		maps.Add(mapTypes.normal, map);
		maps.Add(mapTypes.winter, mapWinter);
		mapColliders.Add(mapTypes.normal, mapCollider);
		mapColliders.Add(mapTypes.winter, mapWinterCollider);

		// Each limit is half of the space by which the map is larger than the screen. For example
		// a 40 wide collider on a 16 wide screen allows 12 units each way.
		mapDragLimits.Add(mapTypes.normal, new Vector2[2] {
			new Vector2((mapColliders[mapTypes.normal].size.x - GuiSize.sWidth) * 0.5f, (mapColliders[mapTypes.normal].size.y - GuiSize.sHeight) * 0.5f),
			new Vector2((mapColliders[mapTypes.normal].size.x - GuiSize.sWidth) * 0.5f, (mapColliders[mapTypes.normal].size.y - GuiSize.sHeight) * 0.5f)
		});
		// The winter left limit is 50 units shorter than the right, so the map can be dragged less
		// far in that direction. Index 0 is negated as the lower clamp and index 1 is the upper
		// clamp.
		mapDragLimits.Add(mapTypes.winter, new Vector2[2] {
			new Vector2((mapColliders[mapTypes.winter].size.x - 50f - GuiSize.sWidth) * 0.5f, (mapColliders[mapTypes.winter].size.y - GuiSize.sHeight) * 0.5f),
			new Vector2((mapColliders[mapTypes.winter].size.x - GuiSize.sWidth) * 0.5f, (mapColliders[mapTypes.winter].size.y - GuiSize.sHeight) * 0.5f)
		});
		mapFocusButtonPos.Add(mapTypes.normal, Vector3.zero);
		mapFocusButtonPos.Add(mapTypes.winter, Vector3.zero);

		int i;
		//Add level positions to the new dictionary with the level as index
		for (i = 1; i < levelPos.Length; i++)
		{
			levelPosDict.Add(i, levelPos[i]);
		}

		//Add level connections to the new dictionary with the level as index
		for (i = 1; i < levelPath.Length; i++)
		{
			levelPathDict.Add(i, levelPath[i]);
		}

		//Add level positions to the new dictionary with the level as index and set their position with winter map template
		for (i = 0; i < levelWinterPos.Length; i++)
		{
			// Winter keys continue after the normal ones: with 66 normal levels the first winter
			// entry gets key 67, the last 216. Positions are shifted by half the collider size so
			// they share the same bottom-left origin as the level button container.
			levelPosWinterDict.Add(levelPosDict.Count + 1 + i, new Vector2(levelWinterPos[i].x - mapWinterCollider.size.x * 0.5f, levelWinterPos[i].y - mapWinterCollider.size.y * 0.5f));
		}
		// The winter travel spot is stored in winter template coordinates and needs the same
		// half-collider shift as the winter level positions, or its button and dots would be
		// offset from the winter map.
		travelPos[-2] = new Vector2(travelPos[-2].x - mapWinterCollider.size.x * 0.5f, travelPos[-2].y - mapWinterCollider.size.y * 0.5f);

		//Add level connection to the new dictionary with the level as index and update the details to be the same as the normal map level conections
		for (i = 0; i < levelWinterPath.Length; i++)
		{
			// Winter path keys use the same offset as the positions, so index 0 becomes level 67
			// and each entry lines up with the position of the same key. The targets inside each
			// array are already absolute level numbers.
			levelPathWinterDict.Add(levelPathDict.Count + 1 + i, levelWinterPath[i]);
		}

		//Add the level position collections based on the map type
		levelPositions.Add(mapTypes.normal, levelPosDict);
		levelPaths.Add(mapTypes.normal, levelPathDict);
		levelPositions.Add(mapTypes.winter, levelPosWinterDict);
		levelPaths.Add(mapTypes.winter, levelPathWinterDict);

		//Preload animation and set animation for top and bottom bar
		GameManager.PreSampleAnimation(mapAxeAnim);
		mapMenuTopBar.transform.parent.position = GuiSize.topBarPos;
		mapMenuBottomBar.transform.parent.position = GuiSize.bottomBarPos;

		//Set that the player can always play on the normal map
		if (DataManager.levelDataList[1]["status"] == 1)
		{
			currentMap = (mapTypes)DataManager.settings["lastMap"];
		}
		else
		{
			currentMap = mapTypes.normal;
		}
		// Windows and maps must be prepared before SetMap, because SetMap reads the map
		// dictionaries filled in PrepareMaps.
		PrepareUnlockLevelsWindow();
		PrepareMaps();
		SetMap(currentMap);
		// Layer 25 shows an object and layer 1 hides it; this layer convention is used throughout
		// the file.
		submarines[currentMap].gameObject.layer = 25;
		// DragMap runs for as long as the game stays in the map menu scene.
		StartCoroutine("DragMap");
	}

	/// <summary>
	/// Prepares the unlock levels window.
	/// </summary>
	private void PrepareUnlockLevelsWindow()
	{
		//Set all text to brown font and location tree amount font to white
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.SetColor("_Color", GuiManager.colorBrown);
		unlockLevelsTimerRenderer.SetPropertyBlock(mpb);
		unlocklevelsSaveTreesRenderer.SetPropertyBlock(mpb);
		mpb.SetColor("_Color", GuiManager.colorMilk);
		unlockLevelsTreesAmountRenderer.SetPropertyBlock(mpb);
		unlockLevelsBuyAmountRenderer.SetPropertyBlock(mpb);
	}

	/// <summary>
	/// Helper function for making map development easier
	/// </summary>
	private void GetTempButtonsPos()
	{
		string buttonString = string.Empty;
		List<string> stringList = new List<string>();
		var tempButtons = mapWinter.Find("TempButtons");
		foreach (Transform tempbutton in tempButtons)
		{
			Regex rgx = new Regex("[^\\d]");
			string result = rgx.Replace(tempbutton.name, string.Empty);
			var number = int.Parse(result);
			stringList.Add("new Vector2(" + (tempbutton.localPosition.x + 7.4f).ToString("0.##") + "f, " + (tempbutton.localPosition.y + 8f).ToString("0.##") + "f), //" + number + "\n");
		}
		for (int i = 0; i < stringList.Count; i++)
		{
			buttonString += stringList[i];
		}
		Debug.Log(buttonString);
	}

	/// <summary>
	/// Toggles between the different maps.
	/// </summary>
	/// <returns>The map.</returns>
	internal IEnumerator ChangeMap()
	{
		GuiManager.instance.clickAllowed = false;
		submarines[currentMap].Play("SubmarineHide");
		AudioManager.instance.PlayCollection(audioTypes.submarine);

		// Wait until the submarine is gone before toggling to the other map
		yield return new WaitForSeconds(0.6f);
		submarines[currentMap].gameObject.layer = 1;

		if (currentMap == mapTypes.normal)
		{
			if (travelButtons.ContainsKey(-2))
			{
				maps[mapTypes.winter].position = new Vector3(
					Mathf.Clamp(maps[mapTypes.winter].position.x - travelButtons[-2].transform.position.x, -mapDragLimits[mapTypes.winter][0].x, mapDragLimits[mapTypes.winter][1].x),
					Mathf.Clamp(maps[mapTypes.winter].position.y - travelButtons[-2].transform.position.y, -mapDragLimits[mapTypes.winter][0].y, mapDragLimits[mapTypes.winter][1].y),
					maps[mapTypes.winter].position.z);
			}
			SetMap(mapTypes.winter);
		}
		else
		{
			if (travelButtons.ContainsKey(-1))
			{
				maps[mapTypes.normal].position = new Vector3(
					Mathf.Clamp(maps[mapTypes.normal].position.x - travelButtons[-1].transform.position.x, -mapDragLimits[mapTypes.normal][0].x, mapDragLimits[mapTypes.normal][1].x),
					Mathf.Clamp(maps[mapTypes.normal].position.y - travelButtons[-1].transform.position.y, -mapDragLimits[mapTypes.normal][0].y, mapDragLimits[mapTypes.normal][1].y),
					maps[mapTypes.normal].position.z);
			}
			SetMap(mapTypes.normal);
		}

		submarines[currentMap].gameObject.layer = 25;
		GuiManager.instance.clickAllowed = true;
		submarines[currentMap].Play("SubmarineShow");
	}

	/// <summary>
	/// Toggles the fade screen.
	/// </summary>
	/// <returns>The fade screen.</returns>
	internal IEnumerator ToggleFadeScreen()
	{
		MaterialPropertyBlock fadeScreenMatProp = new MaterialPropertyBlock();
		mapFadeScreen.SetPropertyBlock(fadeScreenMatProp);
		if (mapFadeScreen.gameObject.layer == 1)
		{
			fadeScreenMatProp.SetFloat("_Fade", 0f);
			mapFadeScreen.SetPropertyBlock(fadeScreenMatProp);
			mapFadeScreen.gameObject.layer = 23;
			for (float i = 0; i <= 20f; i++)
			{
				fadeScreenMatProp.SetFloat("_Fade", i * 0.05f);
				mapFadeScreen.SetPropertyBlock(fadeScreenMatProp);
				yield return null;
			}
		}
		else
		{
			for (int i = 20; i >= 0; i--)
			{
				fadeScreenMatProp.SetFloat("_Fade", i * 0.05f);
				mapFadeScreen.SetPropertyBlock(fadeScreenMatProp);
				yield return null;
			}
			mapFadeScreen.gameObject.layer = 1;
			fadeScreenMatProp.SetFloat("_Fade", 1f);
			mapFadeScreen.SetPropertyBlock(fadeScreenMatProp);
		}
		yield return new WaitForSeconds(0.1f);
	}

	private void SetMap(mapTypes mapType)
	{
		if (mapType == mapTypes.normal)
		{
			maps[mapTypes.normal].gameObject.SetActive(true);
			maps[mapTypes.winter].gameObject.SetActive(false);
			PrefabManager.instance.buyUnlockMapButton.gameObject.SetActive(true);
			PrefabManager.instance.buyUnlockMapWinterButton.gameObject.SetActive(false);
		}
		else
		{
			maps[mapTypes.winter].gameObject.SetActive(true);
			maps[mapTypes.normal].gameObject.SetActive(false);
			PrefabManager.instance.buyUnlockMapButton.gameObject.SetActive(false);
			PrefabManager.instance.buyUnlockMapWinterButton.gameObject.SetActive(true);
		}
		if (PrefabManager.instance.mapTreeAmount != null)
		{
			PrefabManager.instance.mapTreeAmount.text = string.Empty + Mathf.Clamp(DataManager.instance.TreeSavedAmount(DataManager.saveSlot, mapType, false), 0, 9999);
		}

		currentMap = mapType;
		DataManager.settings["lastMap"] = (int)mapType;
	}


	/// <summary>
	/// Drags the map around screen.
	/// </summary>
	/// <returns>The map.</returns>
	public IEnumerator DragMap()
	{
		while (GameManager.instance.gameScene == gameScenes.mapMenu)
		{
			if (GuiManager.instance.dragTransform != null)
			{
				if (GuiManager.instance.dragTransform.position != GuiManager.instance.dragPos)
				{
					GuiManager.instance.dragTransform.position = Vector3.Lerp(GuiManager.instance.dragTransform.position, new Vector3(
						Mathf.Clamp(GuiManager.instance.dragPos.x, -mapDragLimits[currentMap][0].x, mapDragLimits[currentMap][1].x),
						Mathf.Clamp(GuiManager.instance.dragPos.y, -mapDragLimits[currentMap][0].y, mapDragLimits[currentMap][1].y),
						GuiManager.instance.dragTransform.position.z), Time.deltaTime * 5f);
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Prepares the maps.
	/// </summary>
	private void PrepareMaps()
	{
		//Loop through the maps and set the positions
		foreach (KeyValuePair<mapTypes, Transform> map in maps)
		{
			// The container sits at the map's bottom-left corner, so the level positions, which
			// are shifted by half the collider size, land on the map. A z of -1 draws the buttons
			// in front of the map.
			levelButtonsContainers.Add(map.Key, new GameObject("LevelButtons").transform);
			levelButtonsContainers[map.Key].SetParent(map.Value);
			levelButtonsContainers[map.Key].localPosition = new Vector3(-(mapColliders[map.Key].size.x * 0.5f), -(mapColliders[map.Key].size.y * 0.5f), -1f);

			// The order matters here. Level buttons must exist before unlock buttons, which skip
			// levels that already have a button, and all buttons must exist before connections,
			// which only link levels that have a button.
			SetTravelPaths(map.Key);
			CreateCompletedLevelButtons(map.Key);
			CreateUnCompletedLevelButtons(map.Key);
			CreateLevelUnlockButtons(map.Key);
			CreateLevelConnections(map.Key);

			// If the first level of this map is unplayed, the view centres on it. Focus positions
			// are world points, so subtracting one moves that point to the screen centre, clamped
			// to the drag limits.
			if ((map.Key == mapTypes.normal && DataManager.levelDataList[1]["status"] == 0) || (map.Key == mapTypes.winter && DataManager.levelDataList[67]["status"] == 0))
			{
				map.Value.position = new Vector3(
					Mathf.Clamp(map.Value.position.x - mapFocusButtonPos[map.Key].x, -mapDragLimits[map.Key][0].x, mapDragLimits[map.Key][1].x),
					Mathf.Clamp(map.Value.position.y - mapFocusButtonPos[map.Key].y, -mapDragLimits[map.Key][0].y, mapDragLimits[map.Key][1].y),
					map.Value.position.z);
			}
			else if (levelButtonsToAnimate[map.Key].Count != 0 || DataManager.oldMapPos[map.Key].x == 0f)
			{
				map.Value.position = new Vector3(
					Mathf.Clamp(map.Value.position.x - mapFocusButtonPos[map.Key].x, -mapDragLimits[map.Key][0].x, mapDragLimits[map.Key][1].x),
					Mathf.Clamp(map.Value.position.y - mapFocusButtonPos[map.Key].y, -mapDragLimits[map.Key][0].y, mapDragLimits[map.Key][1].y),
					map.Value.position.z);
			}
			else
			{
				map.Value.position = DataManager.oldMapPos[map.Key];
			}
		}

		//Set map fog window
		mapFog.localScale = new Vector2(GuiSize.sWidth + 0.1f, GuiSize.sHeight + 0.1f);
		// SetMapTexture relies on levelButtons being fully built by the loop above.
		SetMapTexture();
		CheckContinentUnlockStatus();
		SetWinterMapFogPos();
	}

	/// <summary>
	/// Sets the winter travel paths back to normal map
	/// </summary>
	/// <param name="mapType">Map type</param>
	private void SetTravelPaths(mapTypes mapType)
	{
		if (mapType == mapTypes.winter)
		{
			// The winter map always gets its travel button back to the normal map, even before
			// level 67 is completed.
			int nextWinterLvl = 67;
			if (!travelButtons.ContainsKey(travelPath[nextWinterLvl]))
			{
				travelButtons.Add(travelPath[nextWinterLvl], CreateLevelSelectButton(travelPath[nextWinterLvl], mapType, true));
			}
		}
	}

	/// <summary>
	/// Sets the position of the winter map fog window based on the lastest completed continent
	/// </summary>
	private void SetWinterMapFogPos()
	{
		bool fogSet = false;
		for (int i = 0; i < levelLocks[mapTypes.winter].Count; i++)
		{
			// The fog is placed before the first winter lock level that has no level button yet.
			// The 6 unit offset keeps the fog just left of that level, and the half collider width
			// converts back to the fog's local space.
			if (!levelButtons.ContainsKey(levelLocks[mapTypes.winter][i]) && DataManager.levelDataList[levelLocks[mapTypes.winter][i]]["levelUnlock"] == 0 && levelPositions[mapTypes.winter].ContainsKey(levelLocks[mapTypes.winter][i]))
			{
				mapWinterFog.localPosition = new Vector3((levelPositions[mapTypes.winter][levelLocks[mapTypes.winter][i]].x - 6f) + mapWinterCollider.size.x * 0.5f, mapWinterFog.localPosition.y, mapWinterFog.localPosition.z);
				fogSet = true;
				break;
			}
		}
		// When every lock level already has a button, the fog is hidden.
		if (!fogSet)
		{
			GameManager.SetLayer(mapWinterFog, 1);
		}
	}

	/// <summary>
	/// Creates a button for all completed levels on all maps
	/// </summary>
	/// <param name="mapType">Map type</param>
	private void CreateCompletedLevelButtons(mapTypes mapType)
	{
		//Create completed level button if it doesn't exist already
		foreach (int level in levelPositions[mapType].Keys)
		{
			if (!levelButtons.ContainsKey(level))
			{

				//Create a completed level button or start level
				if (level == 1 || level == 67 || (DataManager.levelDataList[level]["status"] == 1))
				{
					levelButtons.Add(level, CreateLevelSelectButton(level, mapType));
				}
			}
		}
	}

	/// <summary>
	/// Creates a button for all uncompleted levels on all maps
	/// </summary>
	/// <param name="mapType">Map type</param>
	private void CreateUnCompletedLevelButtons(mapTypes mapType)
	{
		//Check if there are any uncompleted level buttons visible, usually the case if it is the first time the player launched a level
		Dictionary<int, ButtonController> notCompletedLevelButtons = new Dictionary<int, ButtonController>();
		ButtonController curLevel = null;
		int lowestLevel = 9999;

		//If it is the locations first time being played
		if (mapType == currentMap && DataManager.playedALevel && DataManager.lastLevelVictory && DataManager.levelDataList[GameManager.level]["victory"] == 1 && levelPaths[mapType].ContainsKey(GameManager.level))
		{
			for (int nextLevelPath = 0; nextLevelPath < levelPaths[mapType][GameManager.level].Length; nextLevelPath++)
			{

				//Check if it is the first time it is being played and the button hasn't been created yet
				if (DataManager.levelDataList[levelPaths[mapType][GameManager.level][nextLevelPath]]["status"] == 0 && !levelButtons.ContainsKey(levelPaths[mapType][GameManager.level][nextLevelPath]) && !notCompletedLevelButtons.ContainsKey(levelPaths[mapType][GameManager.level][nextLevelPath]) && CheckLevelNew(mapType, GameManager.level, levelPaths[mapType][GameManager.level][nextLevelPath]))
				{

					//Create a new button
					curLevel = CreateLevelSelectButton(levelPaths[mapType][GameManager.level][nextLevelPath], mapType);
					pathButtons.Add(levelPaths[mapType][GameManager.level][nextLevelPath], curLevel);
					notCompletedLevelButtons.Add(levelPaths[mapType][GameManager.level][nextLevelPath], curLevel);
				}
			}

			//Check if there is any travel paths for the current played level
			if (travelPath.ContainsKey(GameManager.level) && !travelButtons.ContainsKey(travelPath[GameManager.level]))
			{
				curLevel = CreateLevelSelectButton(travelPath[GameManager.level], mapType, true);
				travelButtons.Add(travelPath[GameManager.level], curLevel);
				notCompletedLevelButtons.Add(travelPath[GameManager.level], curLevel);
			}
		}

		//Loop through all completed levels, make sure they have button or create one
		foreach (KeyValuePair<int, int[]> level in levelPaths[mapType])
		{
			if (DataManager.levelDataList[level.Key]["status"] == 1)
			{
				for (int nextLevelPath = 0; nextLevelPath < level.Value.Length; nextLevelPath++)
				{
					//Create level select button if it doesn't exist already
					if (!levelButtons.ContainsKey(level.Value[nextLevelPath]) && !pathButtons.ContainsKey(level.Value[nextLevelPath]))
					{
						curLevel = CreateLevelSelectButton(level.Value[nextLevelPath], mapType);
						pathButtons.Add(level.Value[nextLevelPath], curLevel);

						//Check if the level is the lowest level based on the completed level
						if (level.Value[nextLevelPath] < lowestLevel)
						{
							lowestLevel = level.Value[nextLevelPath];
						}
					}
				}

				//Check if it is a travel level path
				if (travelPath.ContainsKey(level.Key) && !travelButtons.ContainsKey(travelPath[level.Key]))
				{
					curLevel = CreateLevelSelectButton(travelPath[level.Key], mapType, true);
					travelButtons.Add(travelPath[level.Key], curLevel);
				}

			}
		}


		//Check that their are any animations needed for the map
		if (notCompletedLevelButtons.Count > 0)
		{
			int highestContinentUnlockedLevel = GetContinentUnlockLevel(mapType);
			foreach (KeyValuePair<int, ButtonController> button in notCompletedLevelButtons)
			{

				// If the path level has a unlock level, de-activate it, else activate it
				if ((button.Key < 0 && highestContinentUnlockedLevel > 0) || button.Key < highestContinentUnlockedLevel)
				{
					DeActivateButton(button.Value);
				}
				else
				{
					GameManager.SetLayer(button.Value.transform, 1);
				}
				// The map focuses on the last new button in the loop.
				mapFocusButtonPos[mapType] = button.Value.transform.position;
				levelButtonsToAnimate[mapType].Add(button.Key, button.Value);
			}
		}
		else
		{

			//If there is no animations, just set the map to open on the lowest level with a button
			if (pathButtons.ContainsKey(lowestLevel))
			{
				mapFocusButtonPos[mapType] = pathButtons[lowestLevel].transform.position;
			}
		}
	}

	/// <summary>
	/// Checks if the level path belongs to a different completed level
	/// </summary>
	/// <returns><c>true</c>, if level path is unique, <c>false</c> otherwise.</returns>
	/// <param name="mapType">Map type</param>
	/// <param name="level1">Level1</param>
	/// <param name="level2">Level2</param>
	private bool CheckLevelNew(mapTypes mapType, int level1, int level2)
	{

		//Check it level is already created in an animation list, if so return false. Done to avoid errors if several levels are completed
		if (levelButtonsToAnimate[mapType].ContainsKey(level2))
		{
			return false;
		}

		foreach (int level in levelPositions[mapType].Keys)
		{
			// If another completed level already points to level2, then level2 is not new, because
			// that other level opened it earlier.
			if (level != level1 && DataManager.levelDataList[level]["status"] == 1)
			{
				for (int nextLevelPath = 0; nextLevelPath < levelPaths[mapType][level].Length; nextLevelPath++)
				{
					if (levelPaths[mapType][level][nextLevelPath] == level2)
					{
						return false;
					}
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Creates a lock level button if the last continent has been unlocked
	/// </summary>
	/// <param name="mapType">Map type</param>
	internal void CreateLevelUnlockButtons(mapTypes mapType = mapTypes.normal)
	{
		int highestContinentUnlockedLevel = GetContinentUnlockLevel(mapType);
		if (highestContinentUnlockedLevel > 0)
		{
			ButtonController curLevel = null;
			foreach (int level in levelPositions[mapType].Keys)
			{
				// Every level up to the unlocked limit that has no button yet gets a greyed,
				// inactive one. Level 1 is skipped because it always has its own button.
				if (level != 1 && level <= highestContinentUnlockedLevel)
				{
					//Create buttons for levels that are unlockable
					if (!unlockButtons.ContainsKey(level) && !levelButtons.ContainsKey(level) && !pathButtons.ContainsKey(level))
					{
						curLevel = CreateLevelSelectButton(level, mapType);
						unlockButtons.Add(level, curLevel);
						DeActivateButton(curLevel);
					}
					//Create path buttons for levels that are unlockable
					if (travelPath.ContainsKey(level) && !travelButtons.ContainsKey(travelPath[level]))
					{
						curLevel = CreateLevelSelectButton(travelPath[level], mapType, true);
						travelButtons.Add(travelPath[level], curLevel);
						DeActivateButton(curLevel);
					}
				}
			}
		}
	}

	/// <summary>
	/// Deactivates a continents level button by making it greyscale and locked
	/// </summary>
	/// <param name="button">Button</param>
	private void DeActivateButton(ButtonController button)
	{
		// In debug mode, greyed buttons stay clickable.
		if (!Loader.debugMode)
		{
			button.buttonActive = false;
		}
		button.thisMeshRenderer.sharedMaterial = PrefabManager.instance.guiMaterialGreyscale;
		// The extra brightness is applied only when the visible mesh is the new-level mesh.
		if (button.thisMeshRenderer == button.levelButtonNew)
		{
			MaterialPropertyBlock mpb = new MaterialPropertyBlock();
			mpb.SetFloat("_Bright", 0.7f);
			button.thisMeshRenderer.SetPropertyBlock(mpb);
		}
	}

	/// <summary>
	/// Returns the level for the last completed continent
	/// </summary>
	/// <returns>The continent level based on map</returns>
	/// <param name="mapType">Map type</param>
	private int GetContinentUnlockLevel(mapTypes mapType)
	{

		int amount = 0;
		int level = 0;

		if (mapType == mapTypes.normal)
		{
			// On the normal map an amount of 4 opens every level up to 66. Smaller amounts map to
			// a lock level through levelLocks.
			amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 65)]["amount"];
			if (amount == 4)
			{
				return 66;
			}
		}
		else
		{
			amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 96)]["amount"];
		}

		// An amount of 0, or one beyond the lock list, returns 0, which means no continent is
		// unlocked. For example, an amount of 2 on the normal map returns lock level 29.
		if (amount > 0 && amount <= levelLocks[mapType].Count)
		{
			level = levelLocks[mapType][amount - 1];
		}

		return level;
	}

	/// <summary>
	/// Creates a array of map dots that is connecting different levels on the map
	/// </summary>
	/// <param name="mapType">Map type</param>
	internal void CreateLevelConnections(mapTypes mapType)
	{
		//Loop through levels and create dots
		Vector3 pos1, pos2;

		//Check if the buttons have been animated before
		foreach (KeyValuePair<int, ButtonController> button in levelButtonsToAnimate[mapType])
		{
			// Connections are stored in both directions, so a pair is never drawn twice. Animated
			// dots are placed using raw level positions rather than positions offset by the map.
			if (!dotConnections.Contains(GameManager.level + "-" + button.Key))
			{
				pos1 = new Vector3(levelPositions[mapType][GameManager.level].x, levelPositions[mapType][GameManager.level].y, levelButtonsContainers[mapType].position.z + 0.1f);
				pos2 = new Vector3(button.Value.transform.position.x, button.Value.transform.position.y, levelButtonsContainers[mapType].position.z + 0.1f);
				CreateDots(pos1, pos2, GameManager.level, button.Key, mapType, true);
				dotConnections.Add(GameManager.level + "-" + button.Key);
				dotConnections.Add(button.Key + "-" + GameManager.level);
			}
		}

		//Check and create level connections for all levels
		foreach (int level in levelPositions[mapType].Keys)
		{
			if (levelPaths[mapType].ContainsKey(level))
			{
				if (levelButtons.ContainsKey(level) || pathButtons.ContainsKey(level) || unlockButtons.ContainsKey(level))
				{
					for (int nextLevelPath = 0; nextLevelPath < levelPaths[mapType][level].Length; nextLevelPath++)
					{
						if (levelButtons.ContainsKey(levelPaths[mapType][level][nextLevelPath]) || pathButtons.ContainsKey(levelPaths[mapType][level][nextLevelPath]) || unlockButtons.ContainsKey(levelPaths[mapType][level][nextLevelPath]))
						{
							//Check so it has not been created yet
							if (!dotConnections.Contains(level + "-" + levelPaths[mapType][level][nextLevelPath]))
							{
								// Positions are stored relative to the map, so the current map
								// position is added to get the world position of each dot.
								pos1 = new Vector3(maps[mapType].position.x + levelPositions[mapType][level].x, maps[mapType].position.y + levelPositions[mapType][level].y, levelButtonsContainers[mapType].position.z + 0.1f);
								pos2 = new Vector3(maps[mapType].position.x + levelPositions[mapType][levelPaths[mapType][level][nextLevelPath]].x, maps[mapType].position.y + levelPositions[mapType][levelPaths[mapType][level][nextLevelPath]].y, levelButtonsContainers[mapType].position.z + 0.1f);
								CreateDots(pos1, pos2, level, levelPaths[mapType][level][nextLevelPath], mapType);
								dotConnections.Add(level + "-" + levelPaths[mapType][level][nextLevelPath]);
								dotConnections.Add(levelPaths[mapType][level][nextLevelPath] + "-" + level);
							}
						}
					}
					//Check for travel buttons
					if (travelPath.ContainsKey(level) && travelButtons.ContainsKey(travelPath[level]) && travelPos.ContainsKey(travelPath[level]) && !dotConnections.Contains(level + "-" + travelPath[level]))
					{
						pos1 = new Vector3(maps[mapType].position.x + levelPositions[mapType][level].x, maps[mapType].position.y + levelPositions[mapType][level].y, levelButtonsContainers[mapType].position.z + 0.1f);
						pos2 = new Vector3(maps[mapType].position.x + travelPos[travelPath[level]].x, maps[mapType].position.y + travelPos[travelPath[level]].y, levelButtonsContainers[mapType].position.z + 0.1f);
						CreateDots(pos1, pos2, level, travelPath[level], mapType);
					}
				}
			}
		}
	}

	/// <summary>
	/// Creates dots on the map between level positions
	/// </summary>
	/// <param name="pos1">Position for first level</param>
	/// <param name="pos2">Position for second level</param>
	/// <param name="level1">Level integer for the first level</param>
	/// <param name="level2">Level integer for the second level</param>
	/// <param name="mapType">Map type</param>
	/// <param name="animate">Bool for if the dot should be animated or not</param>
	private void CreateDots(Vector3 pos1, Vector3 pos2, int level1, int level2, mapTypes mapType, bool animate = false)
	{
		Color dotColor = dotColorDone;
		float randomY = 0;
		bool addAngle = false;
		float xRotation = 50;
		float yRotation = 0;

		// There are three dots per path: at 29%, at the midpoint, and at 71% along it.
		Renderer curDot1 = Instantiate(mapDot, Vector3.Lerp(pos1, pos2, 0.29f), Quaternion.identity);
		Renderer curDot2 = null;
		Renderer curDot3 = Instantiate(mapDot, Vector3.Lerp(pos1, pos2, 0.71f), Quaternion.identity);

		Color continentColor;
		if (mapType == mapTypes.winter)
		{
			continentColor = dotColorUnlockWinter;
		}
		else
		{
			continentColor = dotColorUnlockNormal;
		}

		//Vertical or horisontal alignment
		if (UnityEngine.Random.Range(1, 100) > 50)
		{
			randomY = -0.5f;
		}
		else
		{
			randomY = 0.5f;
		}

		//Check if the levels are on top of each other
		if (pos1.x > pos2.x - 0.8f && pos1.x < pos2.x + 0.8f)
		{
			curDot2 = Instantiate(mapDot, Vector3.Lerp(pos1, new Vector3(pos2.x + randomY * 0.5f, pos2.y, pos2.z), 0.5f), Quaternion.identity);
			addAngle = true;
			xRotation = 0;
			yRotation = 30;
		}
		else if (pos1.x > pos2.x - 1.5f && pos1.x < pos2.x + 1.5f)
		{
			curDot2 = Instantiate(mapDot, Vector3.Lerp(pos1, new Vector3(pos2.x + randomY * 0.5f, pos2.y + randomY * 0.5f, pos2.z), 0.5f), Quaternion.identity);
			addAngle = true;
			xRotation = 20;
			yRotation = 0;
		}
		else
		{
			curDot2 = Instantiate(mapDot, Vector3.Lerp(pos1, new Vector3(pos2.x, pos2.y + randomY, pos2.z), 0.5f), Quaternion.identity);
			addAngle = false;
			xRotation = 40;
			yRotation = 0;
		}

		curDot1.transform.SetParent(levelButtonsContainers[mapType]);
		curDot2.transform.SetParent(levelButtonsContainers[mapType]);
		curDot3.transform.SetParent(levelButtonsContainers[mapType]);
		// The rotations are calculated before the middle dot is pulled back towards the line
		// below. As a result, the angles follow a wider curve than the final dot positions.
		curDot1.transform.rotation = Quaternion.Euler(xRotation, yRotation, GetAngle(pos1, curDot2.transform.position));
		curDot2.transform.rotation = Quaternion.Euler(xRotation, yRotation, GetAngle(curDot1.transform.position, curDot3.transform.position));
		curDot3.transform.rotation = Quaternion.Euler(xRotation, yRotation, GetAngle(curDot2.transform.position, pos2));

		if (addAngle)
		{
			curDot2.transform.position = Vector3.Lerp(pos1, new Vector3(pos2.x + randomY * 0.1f, pos2.y, pos2.z), 0.5f);
		}
		else
		{
			curDot2.transform.position = Vector3.Lerp(pos1, new Vector3(pos2.x, pos2.y + randomY * 0.2f, pos2.z), 0.5f);
		}

		//Check if the dot should be animated or not
		if (animate)
		{
			// Animated dots either get the locked-continent color or start hidden, so that
			// AnimateLevelButtons can reveal them. They are keyed by level2 for that step.
			if (level2 <= GetContinentUnlockLevel(mapType))
			{
				dotColor = continentColor;
			}
			else
			{
				curDot1.gameObject.layer = 1;
				curDot2.gameObject.layer = 1;
				curDot3.gameObject.layer = 1;
			}
			levelDotsToAnimate[mapType].Add(level2, new List<Renderer> { curDot1, curDot2, curDot3 });
		}
		else if (travelButtons.ContainsKey(level2))
		{
			//Check if the travel button is unlocked or not
			dotColor = (travelButtons[level2].thisMeshRenderer.sharedMaterial == PrefabManager.instance.guiMaterialGreyscale) ? continentColor : dotColorDone;
		}
		else if (unlockButtons.ContainsKey(level1) || unlockButtons.ContainsKey(level2) || (DataManager.levelDataList[level1]["status"] == 0 && level2 > 0 && DataManager.levelDataList[level2]["status"] == 0))
		{
			dotColor = continentColor;
		}
		else if (DataManager.levelDataList[level1]["status"] == 0 || (level2 > 0 && DataManager.levelDataList[level2]["status"] == 0))
		{
			dotColor = dotColorNew;
		}
		else
		{
			dotColor = dotColorDone;
		}
		MaterialPropertyBlock mpb = new MaterialPropertyBlock();
		mpb.SetColor("_Color", dotColor);
		curDot1.SetPropertyBlock(mpb);
		curDot2.SetPropertyBlock(mpb);
		curDot3.SetPropertyBlock(mpb);
	}

	/// <summary>
	/// Animates all new level buttons on the map
	/// </summary>
	/// <returns>New locations animation</returns>
	internal IEnumerator AnimateLevelButtons()
	{
		// The animation runs only when something is queued and the level just played has its own
		// button.
		if (levelButtonsToAnimate[currentMap].Count == 0 || !levelButtons.ContainsKey(GameManager.level))
		{
			yield break;
		}

		MaterialPropertyBlock dotColorOrange = new MaterialPropertyBlock();
		dotColorOrange.SetColor("_Color", dotColorNew);
		MaterialPropertyBlock buttonProperty = new MaterialPropertyBlock();
		MaterialPropertyBlock dotColorGreen = new MaterialPropertyBlock();
		dotColorGreen.SetColor("_Color", dotColorDone);

		//Shortly wait before animating
		yield return new WaitForSeconds(0.2f);

		AudioManager.instance.PlayCollection(audioTypes.levelUnlock);

		//Animate the dots from left to right
		for (int dot = 0; dot < 3; dot++)
		{
			foreach (KeyValuePair<int, List<Renderer>> dotList in levelDotsToAnimate[currentMap])
			{
				if (dotList.Value.Count > dot)
				{
					// Hidden dots are only shown, which keeps the locked color set in CreateDots.
					// Visible ones are recolored: green for travel keys, the new-level color
					// otherwise.
					if (dotList.Value[dot].gameObject.layer == 1)
					{
						dotList.Value[dot].gameObject.layer = 25;
					}
					else
					{
						dotList.Value[dot].SetPropertyBlock(dotList.Key < 0 ? dotColorGreen : dotColorOrange);
					}
				}
				// This line sits outside the count check, so each list has to hold all three dots.
				StartCoroutine(AnimateDot(dotList.Value[dot]));
			}
			//Delay the animation for the next dot being animated
			yield return new WaitForSeconds(0.27f);
		}

		//Animate the new level buttons
		foreach (ButtonController button in levelButtonsToAnimate[currentMap].Values)
		{
			// Hidden buttons are just shown, while greyed buttons get their normal material and an
			// empty property block to clear their brightness.
			if (button.gameObject.layer == 1)
			{
				button.gameObject.layer = 25;
				button.thisMeshRenderer.gameObject.layer = 25;
			}
			else
			{
				button.thisMeshRenderer.sharedMaterial = PrefabManager.instance.guiMaterial;
				button.thisMeshRenderer.SetPropertyBlock(buttonProperty);
			}
			button.levelButtonParticle.gameObject.SetActive(true);
			button.levelButtonParticle.Play();
			button.thisAnimation.Play("NewLevelPop");
			button.buttonActive = true;
		}
	}

	/// <summary>
	/// Animates a single dot between levels
	/// </summary>
	/// <returns>The dot.</returns>
	/// <param name="dot">Dot.</param>
	private IEnumerator AnimateDot(Renderer dot)
	{
		dot.transform.localScale = new Vector3(1, 1, 1);
		// Shrinks 0.04 per frame from 1 to 0.4, about 15 frames, then snaps to exactly 0.4.
		while (dot.transform.localScale.x > 0.4f)
		{
			dot.transform.localScale = new Vector3(dot.transform.localScale.x - 0.04f, dot.transform.localScale.y - 0.04f, 1);
			yield return null;
		}
		dot.transform.localScale = new Vector3(0.4f, 0.4f, 1);
	}

	/// <summary>
	/// Unlocks new levels if the stump have been used
	/// </summary>
	/// <param name="button">Button clicked</param>
	internal void UnlockNewLevels(ButtonController button)
	{
		// The final level opens the coming soon window instead of any unlock.
		if (button.buttonLevel == mapMaxLevel)
		{
			AudioManager.instance.PlayCollection(audioTypes.menuOpen);
			GuiManager.instance.ToggleConfirmWindow(comingSoonWindow, true, 26);
			return;
		}

		mapTypes mapType = mapTypes.normal;
		// Levels above 66 belong to the winter map.
		if (button.buttonLevel > 66)
		{
			mapType = mapTypes.winter;
		}

		// A lock opens with enough trees, a stored unlock flag, or once the wait has passed.
		if (EnoughTrees(button.buttonLevel, mapType) || DataManager.levelDataList[button.buttonLevel]["levelUnlock"] > 0 || LevelUnlockTimeLeft(button.buttonLevel) <= 0)
		{
			//Unlock
			AudioManager.instance.PlayCollection(audioTypes.rankUp);

			button.levelButtonNew.gameObject.layer = 25;
			button.thisMeshRenderer = button.levelButtonNew;
			button.levelButtonLock.gameObject.layer = 1;
			button.levelButtonParticle.gameObject.SetActive(true);
			button.levelButtonParticle.Play();
			button.thisAnimation.Play("NewLevelPop");
			if (mapType == mapTypes.winter)
			{
				// Once a winter lock opens, the fog moves before the next lock level. If this was
				// the last one, the fog is hidden.
				int index = levelLocks[mapTypes.winter].IndexOf(button.buttonLevel) + 1;
				if (levelLocks[mapTypes.winter].Count > index)
				{
					int nextFogLevel = levelLocks[mapTypes.winter][index];
					if (levelPositions[mapTypes.winter].ContainsKey(nextFogLevel))
					{
						mapWinterFog.localPosition = new Vector3((levelPositions[mapTypes.winter][nextFogLevel].x - 7.5f) + mapWinterCollider.size.x * 0.5f, mapWinterFog.localPosition.y, mapWinterFog.localPosition.z);
					}
				} else
				{
					GameManager.SetLayer(mapWinterFog, 1);
				}
			}
			else if (button.buttonLevel == 57)
			{
				continent4.gameObject.layer = 25;
			}
			else if (button.buttonLevel == 29)
			{
				continent3.gameObject.layer = 25;
			}
			else if (button.buttonLevel == 17)
			{
				continent2.gameObject.layer = 25;
			}

			// The save is written only when the flag actually changes.
			if (DataManager.levelDataList[button.buttonLevel]["levelUnlock"] != 1)
			{
				DataManager.levelDataList[button.buttonLevel]["levelUnlock"] = 1;
				DataManager.instance.SaveData();
			}
		}
		else
		{
			//Check if the player has enough trees to unlock the level.
			AudioManager.instance.PlayCollection(audioTypes.menuOpen);
			levelButtonToUnlock = button;
			// For example, 90061 seconds shows as 01d 01h 01min. A negative time left shows
			// negative parts.
			TimeSpan time = TimeSpan.FromSeconds(LevelUnlockTimeLeft(button.buttonLevel));
			unlockLevelsTimerText.text = string.Format("{0:D2}d  {1:D2}h  {2:D2}min", time.Days, time.Hours, time.Minutes);

			// IndexOf assumes the button level is a lock level; any other level gives -1, which
			// indexes out of range.
			unlockLevelsTreesAmount.text = DataManager.instance.TreeSavedAmount(DataManager.saveSlot, mapType) + "/" + requiredTrees[mapType][levelLocks[mapType].IndexOf(button.buttonLevel)];
			GuiManager.instance.ToggleConfirmWindow(unlockLevelsWindow, true, 26);
		}
	}

	/// <summary>
	/// Force unlocks the current locked level button.
	/// </summary>
	internal void SetNewLevelUnlock()
	{
		facebookCallback = false;
		GuiManager.instance.ToggleConfirmWindow(unlockLevelsWindow, false, 1);
		if (levelButtonToUnlock != null)
		{
			if (DataManager.levelDataList.Length > levelButtonToUnlock.buttonLevel)
			{
				// The unlock flag is set before UnlockNewLevels so that its check passes, and the
				// bounds test guards the index.
				DataManager.levelDataList[levelButtonToUnlock.buttonLevel]["levelUnlock"] = 1;
				UnlockNewLevels(levelButtonToUnlock);
				DataManager.instance.SaveData();
			}
		}
	}

	/// <summary>
	/// The time left until the locked level is opened
	/// </summary>
	/// <returns>Level unlock time.</returns>
	/// <param name="level">Level.</param>
	private int LevelUnlockTimeLeft(int level)
	{
		// With no saved start date, or no current date, the full wait of five days (432000
		// seconds) is returned.
		int secondsLeft = levelUnlockTime;
		int levelUnlockDate = DataManager.levelDataList[level]["levelUnlockDate"];
		int currentDate = DataManager.CurrentDate();
		if (levelUnlockDate > 0 && currentDate > 0)
		{
			secondsLeft = levelUnlockDate + levelUnlockTime - currentDate;
		}
		return secondsLeft;
	}

	/// <summary>
	/// Tells if the player has enough trees to open a level
	/// </summary>
	/// <returns><c>true</c>, if trees was enoughed, <c>false</c> otherwise.</returns>
	/// <param name="level">Level.</param>
	/// <param name="mapType">Map type</param>
	private bool EnoughTrees(int level, mapTypes mapType)
	{
		int currentTreeAmount = DataManager.instance.TreeSavedAmount(DataManager.saveSlot, mapType);
		// A level that is not a lock gives an index of -1, which passes this check and then fails
		// in the indexer below.
		if (requiredTrees[mapType].Count > levelLocks[mapType].IndexOf(level))
		{
			if (currentTreeAmount >= requiredTrees[mapType][levelLocks[mapType].IndexOf(level)])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Gets the angle between the two given vector points
	/// </summary>
	/// <returns>The angle.</returns>
	/// <param name="pos1">Position 1</param>
	/// <param name="pos2">Position 2</param>
	private float GetAngle(Vector2 pos1, Vector2 pos2)
	{
		float x = pos2.x - pos1.x;
		float y = pos2.y - pos1.y;
		// Returns degrees measured counter-clockwise from the positive x axis, between -180 and
		// 180.
		return Mathf.Atan2(y, x) * (180.0F / Mathf.PI);
	}

	/// <summary>
	/// Creates a level select button
	/// </summary>
	/// <returns>The level select button.</returns>
	/// <param name="level">Level</param>
	/// <param name="mapType">Map type</param>
	/// <param name="isTravelButton">Bool for if the button is a travel button</param>
	private ButtonController CreateLevelSelectButton(int level, mapTypes mapType, bool isTravelButton = false)
	{
		//Spawn a new button, based on the level number currently being played and the position
		ButtonController levelSelect = null;

		//Travel button
		if (isTravelButton && travelPos.ContainsKey(level))
		{
			// Travel buttons always get buttonLevel -1, whatever their travel key is.
			levelSelect = Instantiate(levelButtonPrefab, new Vector3(maps[mapType].position.x + travelPos[level].x, maps[mapType].position.y + travelPos[level].y, levelButtonsContainers[mapType].position.z), Quaternion.identity);
			levelSelect.thisMeshRenderer = levelSelect.levelButtonAnchor;
			levelSelect.thisMeshRenderer.gameObject.layer = 25;
			levelSelect.buttonLevel = -1;
		}
		//Normal level button
		else if (levelPositions[mapType].ContainsKey(level))
		{
			levelSelect = Instantiate(levelButtonPrefab, new Vector3(maps[mapType].position.x + levelPositions[mapType][level].x, maps[mapType].position.y + levelPositions[mapType][level].y, levelButtonsContainers[mapType].position.z), Quaternion.identity);
			levelSelect.buttonLevel = level;
			SetButtonType(levelSelect, mapType);
		}
		// A level that is neither a known travel key nor a known position leaves levelSelect null,
		// so this line would throw.
		levelSelect.transform.SetParent(levelButtonsContainers[mapType]);
		return levelSelect;
	}

	/// <summary>
	/// Returns the highest player level played on the given map
	/// </summary>
	/// <returns>Highest level played.</returns>
	/// <param name="mapType">Map type</param>
	private int HighestLevelPlayed(mapTypes mapType)
	{
		int mapLevels = DataManager.levelDataList.Length;
		if (mapType == mapTypes.normal)
		{
			// Normal scans indices 0 to 66; winter scans the whole list, which includes the normal
			// levels.
			mapLevels = 67;
		}
		int levelPlayed = 0;
		for (int i = 0; i < mapLevels; i++)
		{
			if ((DataManager.levelDataList[i]["victory"] > 0 || DataManager.levelDataList[i]["defeat"] > 0))
			{
				levelPlayed = i;
			}
		}
		return levelPlayed;
	}

	/// <summary>
	/// Sets the type of the button based on its current info
	/// </summary>
	/// <param name="levelButton">Level button</param>
	/// <param name="mapType">Map type</param>
	private void SetButtonType(ButtonController levelButton, mapTypes mapType)
	{
		//Set the buttons on the map depending on if they are locked, have completed status, have any unlock details or are new levels
		if (levelButton.buttonLevel != 1 && DataManager.levelDataList[levelButton.buttonLevel]["status"] == 0 && DataManager.levelDataList[levelButton.buttonLevel]["levelUnlock"] == 0 && levelButton.buttonLevel > HighestLevelPlayed(mapType) && levelLocks[mapType].Contains(levelButton.buttonLevel))
		{
			levelButton.thisMeshRenderer = levelButton.levelButtonLock;
		}
		else
		{
			// A reward mesh is shown while the level is unplayed, or while its completed reward is
			// still at level 0. Reward kinds other than 0, 8, 11 and 12 keep the prefab's default
			// mesh.
			if (levelButton.buttonLevel != 1 && ((DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] >= 0 && DataManager.levelDataList[levelButton.buttonLevel]["status"] == 0) || (DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] >= 0 && CheckCompletedLevelUnlockStatus(levelButton.buttonLevel))))
			{
				if (DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] == 0)
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonAnimal;
				}
				else if (DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] == 12 || DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] == 8 || DataManager.levelDataList[levelButton.buttonLevel]["unlockKind"] == 11)
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonItem;
				}
			}
			else if (DataManager.levelDataList[levelButton.buttonLevel]["status"] == 0)
			{
				if (levelButton.buttonLevel == 1)
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonTutorial;
					// The first unplayed start level of each map becomes that map's focus point.
					mapFocusButtonPos[mapTypes.normal] = levelButton.transform.position;
				}
				else
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonNew;
					if (levelButton.buttonLevel == 67)
					{
						mapFocusButtonPos[mapTypes.winter] = levelButton.transform.position;
					}
				}
			}
			else
			{
				if (levelButton.buttonLevel == 1)
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonTutorialDone;
				}
				else
				{
					levelButton.thisMeshRenderer = levelButton.levelButtonDone;
				}
			}
		}

		//Set the tree stump and trees visible depending on level percentage
		levelButton.thisMeshRenderer.gameObject.layer = 25;
		if (DataManager.levelDataList[levelButton.buttonLevel]["status"] == 1)
		{
			levelButton.levelButtonTrees.gameObject.layer = 25;
			// Tree icons: below 66 percent shows one tree, below 100 shows two, and 100 shows all
			// three.
			if (DataManager.levelDataList[levelButton.buttonLevel]["percent"] < 66)
			{
				levelButton.levelButtonTree1.gameObject.layer = 25;
			}
			else
			{
				if (DataManager.levelDataList[levelButton.buttonLevel]["percent"] < 100)
				{
					levelButton.levelButtonTree1.gameObject.layer = 25;
					levelButton.levelButtonTree2.gameObject.layer = 25;
				}
				else
				{
					levelButton.levelButtonTree1.gameObject.layer = 25;
					levelButton.levelButtonTree2.gameObject.layer = 25;
					levelButton.levelButtonTree3.gameObject.layer = 25;
				}
			}
		}
	}

	/// <summary>
	/// Check if a completed level has unlocked content
	/// </summary>
	/// <returns><c>true</c>, if completed level unlock status was checked, <c>false</c> otherwise.</returns>
	/// <param name="level">Level.</param>
	private bool CheckCompletedLevelUnlockStatus(int level)
	{

		int unlockIndex = -1;

		//Check if the unlock item has been unlocked or not
		if (DataManager.levelDataList[level]["unlockKind"] == 0)
		{
			unlockIndex = GameManager.IndexOfInt(DataManager.unitList, DataManager.levelDataList[level]["unlockType"]);
			if (unlockIndex >= 0 && DataManager.unitDataList.Length > unlockIndex && DataManager.unitDataList[unlockIndex] != null)
			{
				if (DataManager.unitDataList[unlockIndex]["lv"] == 0)
				{
					return true;
				}
			}
		}
		else if (DataManager.levelDataList[level]["unlockKind"] == 8)
		{
			unlockIndex = GameManager.IndexOfInt(DataManager.actionList, DataManager.levelDataList[level]["unlockType"]);
			if (unlockIndex >= 0 && DataManager.actionDataList.Length > unlockIndex && DataManager.actionDataList[unlockIndex] != null)
			{
				if (DataManager.actionDataList[unlockIndex]["lv"] == 0)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the state of the map continents by what level it was unlocked with
	/// </summary>
	private void SetMapTexture()
	{
		// Each continent check also reveals all earlier continents, with the highest match
		// winning.
		if (levelButtons.ContainsKey(57) || DataManager.levelDataList[57]["levelUnlock"] > 0 || HighestLevelPlayed(mapTypes.normal) >= 57)
		{
			continent2.gameObject.layer = 25;
			continent3.gameObject.layer = 25;
			continent4.gameObject.layer = 25;
		}
		else if (levelButtons.ContainsKey(29) || DataManager.levelDataList[29]["levelUnlock"] > 0 || HighestLevelPlayed(mapTypes.normal) >= 29)
		{
			continent2.gameObject.layer = 25;
			continent3.gameObject.layer = 25;
		}
		else if (levelButtons.ContainsKey(17) || DataManager.levelDataList[17]["levelUnlock"] > 0 || HighestLevelPlayed(mapTypes.normal) >= 17)
		{
			continent2.gameObject.layer = 25;
		}
	}

	/// <summary>
	/// Check for if the current player has unlocked the last continent
	/// </summary>
	internal void CheckContinentUnlockStatus()
	{
		// Buy continent from the map amount
		int amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 65)]["amount"];

		bool allCompleted = true;
		int newAmount = amount;
		// The steps run as a chain, one after another. The flag is never reset, so once a range
		// has an unplayed level, no later step can raise the amount.
		if (newAmount == 0)
		{
			// Step 1 requires indices 0 to 16 to be completed; later steps extend this to 28, 56
			// and 66. Index 0 is included too.
			for (int i = 0; i < 17; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 1;
			}
		}

		if (newAmount == 1)
		{
			for (int i = 0; i < 29; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 2;
			}
		}

		if (newAmount == 2)
		{
			for (int i = 0; i < 57; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 3;
			}
		}

		if (newAmount == 3)
		{
			for (int i = 0; i < 67; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 4;
			}
		}

		// The amount only ever goes up, so a purchased higher amount is never lowered.
		if (newAmount > amount)
		{
			DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 65)]["amount"] = newAmount;
			if (PrefabManager.instance.buyUnlockMapButton != null)
			{
				GuiManager.instance.sItemActiveCheck(PrefabManager.instance.buyUnlockMapButton);
			}
		}
	}

	/// <summary>
	/// Check for if the current player has unlocked the last continent
	/// </summary>
	internal void CheckContinentUnlockStatusWinter()
	{
		// Buy continent from map winter amount
		int amount = DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 96)]["amount"];

		bool allCompleted = true;
		int newAmount = amount;
		if (newAmount == 0)
		{
			// The winter steps start at 67 and run up to 85, then up to 104; no further steps
			// exist.
			for (int i = 67; i < 86; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 1;
			}
		}

		if (newAmount == 1)
		{
			for (int i = 67; i < 105; i++)
			{
				if (DataManager.levelDataList.Length > i)
				{
					if (DataManager.levelDataList[i]["status"] == 0)
					{
						allCompleted = false;
					}
				}
			}
			if (allCompleted)
			{
				newAmount = 2;
			}
		}

		if (newAmount > amount)
		{
			DataManager.unlockDataList[GameManager.IndexOfInt(DataManager.unlockList, 96)]["amount"] = newAmount;
			if (PrefabManager.instance.buyUnlockMapWinterButton != null)
			{
				GuiManager.instance.sItemActiveCheck(PrefabManager.instance.buyUnlockMapWinterButton);
			}
		}
	}

	/// <summary>
	/// Selects the level to play
	/// </summary>
	/// <returns>The level to load.</returns>
	/// <param name="buttonController">Button controller</param>
	internal IEnumerator MapLevelSelect(ButtonController buttonController)
	{
		GuiManager.instance.buttonLayer = 40;
		// The axe plays only when a level is chosen. For the tutorial buttons, it is placed on
		// their linked level button.
		if (GameManager.level != 0)
		{
			if (buttonController != PrefabManager.instance.tutorialContinue && buttonController != PrefabManager.instance.tutorialRestart)
			{
				mapAxeAnim.transform.parent.position = new Vector3(buttonController.thisTransform.position.x, buttonController.thisTransform.position.y + 0.07f, buttonController.thisTransform.position.z - 0.1f);
			}
			else if (buttonController.levelButton != null)
			{
				mapAxeAnim.transform.parent.position = new Vector3(buttonController.levelButton.position.x, buttonController.levelButton.position.y + 0.07f, buttonController.levelButton.position.z - 0.1f);
			}

			GameManager.SetLayer(mapAxeAnim.transform.parent, 25);
			instance.mapAxeAnim.Play("spawn");
			yield return new WaitForSeconds(0.02f);
		}
		TrackManager.Track(trackEventNames.levelSelect, GameManager.level);
		AudioManager.instance.PlayCollection(audioTypes.mapLevelSelect);
		GuiManager.instance.HideTooltip();

		mapMenuTopBar.Play("TopBarHide");
		mapMenuBottomBar.Play("BottomBarHide");

		// The wait lets the bar hide animations play before the level scene loads.
		yield return new WaitForSeconds(0.3f);
		GameManager.instance.StartCoroutine(GameManager.instance.LoadScene("Level"));
	}
}
