/*
 * Holds one battle log entry as received in the server's list, serializable with public fields
 * only.
 */
using System;

[Serializable]
public class HstBattleDto
{
    public int id;
    public int my_rank;
    public int my_bukun;
    public int enemy_id;
    public string enemy_name;
    public int enemy_rank;
    public int enemy_bukun;
    public int result;
    public int sente;
    public int sente_mass;
    public int gote_mass;
    public string kifu;
    public string app_ver;
    public string endTime;
}
