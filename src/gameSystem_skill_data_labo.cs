public partial class gameSystem{
/// <summary>
/// Start position of each touch slot. The page-tab hit test reads slots 0 to 2 from here, so a
/// press is judged by where it began and not by where the finger is now.
/// </summary>
private int[] first_touch_pos_x = new int[5];
private int[] first_touch_pos_y = new int[5];
/// <summary>
/// Pattern grid handed to image_ptn_set_name_png when image slot 48 is loaded. Both the lab init
/// and the farm init load it.
/// </summary>
private short[] sys03_ptn = ptn_grid(34, 32, 32);
/// <summary>
/// Each level is read only after a check that it is below 99, so the table is never indexed at 99.
/// </summary>
private int[] labo_next_gold = { 100, 200, 300, 400, 500, 600, 700, 800, 900, 1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800, 1900, 2000, 2100, 2200, 2300, 2400, 2500, 2600, 2700, 2800, 2900, 3000, 3100, 3200, 3300, 3400, 3500, 3600, 3700, 3800, 3900, 4000, 4100, 4200, 4300, 4400, 4500, 4600, 4700, 4800, 4900, 5000, 5100, 5200, 5300, 5400, 5500, 5600, 5700, 5800, 5900, 6000, 6100, 6200, 6300, 6400, 6500, 6600, 6700, 6800, 6900, 7000, 7100, 7200, 7300, 7400, 7500, 7600, 7700, 7800, 7900, 8000, 8100, 8200, 8300, 8400, 8500, 8600, 8700, 8800, 8900, 9000, 9100, 9200, 9300, 9400, 9500, 9600, 9700, 9800, 9900 };	// 研究所 LV (0-98) の次の投資額: LV+1 の 100 倍
/// <summary>
/// Draws one skill entry: its name, a cooldown line when option is 1, the icon in a frame, and a
/// combined-skill marker during battle. When option is 1, the character comes from the battle area,
/// and the skill can be replaced by its combined form while an action is being entered.
/// </summary>
private void skill_data_draw(gameSystem.GameLib app,int xw,int yw,int show_chr,int skill_no,int rgb_col,int option,int str_mode)
{
int skill_no2=skill_no;
int chr;
int cool_time=0;
int n;
chr=app.scr_hensu[1211+show_chr];
// In the option 1 view, the name is drawn 14 pixels higher (n is 14) to make room for the cooldown
// line at yw+38.
if(option==1)
{
chr=app.scr_hensu[1211+app.btl_chr_area[show_chr]];
if(app.koudou_nyuuryoku_idx!=0)
{
// When main_koudou_data[0,1] is 3, the shown skill becomes the result of combining it with the
// skill stored in main_koudou_data[0,3].
if(app.main_koudou_data[0,1]==3)
{
skill_no2=gattai_magic_chk(app,skill_no,app.main_koudou_data[0,3]);
}
else
{
skill_no2=skill_no;
}
}
cool_time=skill_cool_time_get(app,show_chr,skill_no);
if(option==1)
{
n=14;
}
else
{
n=0;
}
}
else
{
n=0;
}
// When otomon_zukan_flg is set, only the name is drawn, with no cooldown line.
if(!app.otomon_zukan_flg)
{
if(skill_no2<48||skill_no2>=72)
{
drawString_sub(app,skill_name_tbl[skill_no2],xw+76,yw+25-n,str_mode);
if(option==1)
{
// While either of these two flags is on, the cooldown always reads "なし", whatever the stored
// cooldown is.
if(app.bcombo_ply_flg2||app.btl_fever_mode_flg)
{
drawString_sub(app,"なし",xw+170+96,yw+38,str_mode);
}
else
if(cool_time==0)
{
// With no turns left, the line shows the skill's full cooldown for the unit at the front of the
// action queue, or "なし" if that is 0.
int attr_tmp=get_cool_time(app,app.btl_act_que_tbl[0],skill_no2,1);
if(attr_tmp>0)
{
drawString_sub(app,get_str_large_num(app,attr_tmp,1)+"ターン",xw+170+96,yw+38,str_mode);
}
else
{
drawString_sub(app,"なし",xw+170+96,yw+38,str_mode);
}
}
else
{
// The "残り" prefix makes the text longer, so it starts 40 pixels further left.
drawString_sub(app,"残り"+get_str_large_num(app,cool_time,1)+"ターン",xw+170+96-40,yw+38,str_mode);
}
draw_ptn(app,321,xw+78,yw+40);
}
}
else
{
// Skills from 48 to 71 show their name only after their flag at 4238 plus offset is
// set.
if(app.scr_hensu[4238+(skill_no2-48)]==0)
{
drawString_sub(app,"？？？？？？？？？",xw+76,yw+13,str_mode);
}
else
{
drawString_sub(app,skill_name_tbl[skill_no2],xw+76,yw+13,str_mode);
}
if(option==1)
{
if(app.bcombo_ply_flg2||app.btl_fever_mode_flg)
{
drawString_sub(app,"なし",xw+170+96,yw+38,str_mode);
}
else
if(cool_time==0)
{
int attr_tmp=get_cool_time(app,app.btl_act_que_tbl[0],skill_no,1);
if(attr_tmp>0)
{
drawString_sub(app,get_str_large_num(app,attr_tmp,1)+"ターン",xw+170+96,yw+38,str_mode);
}
else
{
drawString_sub(app,"なし",xw+170+96,yw+38,str_mode);
}
}
else
{
drawString_sub(app,"残り"+get_str_large_num(app,cool_time,1)+"ターン",xw+170+96-40,yw+38,str_mode);
}
draw_ptn(app,321,xw+78,yw+40);
}
}
}
else
{
if(skill_no2<48||skill_no2>=72)
{
drawString_sub(app,skill_name_tbl[skill_no2],xw+76,yw+25,str_mode);
}
else
{
if(app.scr_hensu[4238+(skill_no2-48)]==0)
{
drawString_sub(app,"？？？？？？？？？",xw+76,yw+13,str_mode);
}
else
{
drawString_sub(app,skill_name_tbl[skill_no2],xw+76,yw+13,str_mode);
}
}
}
// The 50 by 50 frame sits 5 pixels up and to the left of the icon at (xw+13, yw+17).
window_draw(app,xw+13-5,yw+17-5,50,50,USER_KEY_BUTTON_MAX,0,rgb_col);
draw_ptn_sub2(app,get_skill_icon(app,skill_no2),xw+13,yw+17,60,60,0,100,rgb_col,0,0,0,0,0,0);
// The combined-skill marker (pattern 34) is drawn 24 pixels lower over the icon, only in battle.
if(CanGattaiSkill(app,chr,skill_no2)&&app.battle_flg)
{
draw_ptn_sub2(app,34,xw+13,yw+17+24,60,60,0,100,rgb_col,0,0,0,0,0,0);
}
}
/// <summary>
/// Scans gattai_magic_ptn_tbl as a flat list of pairs and stops at the first match. For example, a
/// stored pair (a,b) also matches when called with (b,a).
/// </summary>
private bool IsGattaiSkill(int magic1,int magic2)
{
for(int i=0;i<24;i++)
{
// The table holds 24 pairs, and either order of the two skills counts as a match.
if(gattai_magic_ptn_tbl[i*2]==magic1&&gattai_magic_ptn_tbl[i*2+1]==magic2||gattai_magic_ptn_tbl[i*2]==magic2&&gattai_magic_ptn_tbl[i*2+1]==magic1)
{
return true;
}
}
return false;
}
/// <summary>
/// Rebuilds the partner's skill list in app.use_zoku_tbl and app.have_item_list, looks for any
/// entry that pairs with skl, then puts the saved lists and counts back. The caller's lists end up
/// as they were before the call.
/// </summary>
private bool CanGattaiSkill(gameSystem.GameLib app,int chr,int skl)
{
bool flag=false;
// Snapshot of the first 450 list entries and 6 element entries. These are the sizes restored at
// the end.
short[] array=new short[450];
short[] array2=new short[6];
short num=app.use_zoku_max;
short num2=app.have_item_list_max;
for(int i=0;i<6;i++)
{
array2[i]=app.use_zoku_tbl[i];
}
for(int j=0;j<450;j++)
{
array[j]=app.have_item_list[j];
}
short idx;
idx=app.scr_hensu[1211+app.btl_chr_area[btl_tidx_get(app,chr)]];
// Battle areas pair across by 3: an area below 3 pairs with area+3, any other with area-3. For
// example, area 1 pairs with 4 and area 5 with 2.
if(app.btl_chr_area[btl_tidx_get(app,chr)]<3)
{
idx=app.scr_hensu[1211+app.btl_chr_area[btl_tidx_get(app,chr)]+3];
}
else
{
idx=app.scr_hensu[1211+app.btl_chr_area[btl_tidx_get(app,chr)]-3];
}
// An empty partner slot returns before any list is changed, so there is nothing to restore.
if(idx==-1)
{
return false;
}
int num3=0;
use_zoku_set(app,idx,0);
for(int k=0;k<app.use_zoku_max;k++)
{
// Builds a bit mask of the partner's elements. For example, elements 0 and 3 give 1|8 = 9.
num3|=1<<app.use_zoku_tbl[k];
}
use_skill_list_set(app,num3,idx,1);
for(int l=0;l<app.have_item_list_max;l++)
{
if(IsGattaiSkill(skl,app.have_item_list[l]))
{
flag=true;
break;
}
}
for(int m=0;m<6;m++)
{
app.use_zoku_tbl[m]=array2[m];
}
for(int n=0;n<450;n++)
{
app.have_item_list[n]=array[n];
}
app.use_zoku_max=num;
app.have_item_list_max=num2;
return flag;
}
/// <summary>
/// Returns 0 when there is no cooldown. Skills outside 104 to 119 read only show_chr's own row.
/// </summary>
private int skill_cool_time_get(gameSystem.GameLib app,int show_chr,int skill_no)
{
int result=0;
// Skills from 104 up to below 120 share one cooldown across the party. The first
// nonzero entry among the players is used.
if(skill_no>=104&&skill_no<120)
{
for(int i=0;i<app.btl_ply_max;i++)
{
if(app.skill_cool_time[i,skill_no]!=0)
{
result=app.skill_cool_time[i,skill_no];
break;
}
}
}
else
{
result=app.skill_cool_time[show_chr,skill_no];
}
return result;
}
/// <summary>
/// Returns 1 if the character may use the skill, otherwise 0. Each of the three element slots at
/// 1025+chr*4 onward is -1 when empty.
/// </summary>
private int chr_zoku_chk(gameSystem.GameLib app,int chr,int skill_no)
{
int narabi_idx=btl_narabi_idx_get(app,chr);
int num=skill_zoku_get(skill_no);
int num2=0;
int num3=0;
int num4=0;
if(app.scr_hensu[1025+chr*4]!=-1)
{
// The slot level is the stored element level plus 1, capped by the slot's limit. For example, a
// stored 4 gives 5, and a cap of 3 lowers it to 3.
num2=app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[1025+chr*4]]+chr]+1;
if(num2>app.scr_hensu[1001+chr])
{
num2=app.scr_hensu[1001+chr];
}
}
if(app.scr_hensu[1026+chr*4]!=-1)
{
num3=app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[1026+chr*4]]+chr]+1;
if(num3>app.scr_hensu[1009+chr])
{
num3=app.scr_hensu[1009+chr];
}
}
if(app.scr_hensu[1027+chr*4]!=-1)
{
num4=app.scr_hensu[zoku_lv_idx[(int)app.scr_hensu[1027+chr*4]]+chr]+1;
if(num4>app.scr_hensu[1017+chr])
{
num4=app.scr_hensu[1017+chr];
}
}
// Skills from 48 to 71 always pass. Any other skill passes when an element slot matches
// its element and that slot's level reaches skill_data_tbl[skill_no][7].
if((app.scr_hensu[1025+chr*4]==num&&num2>=skill_data_tbl[skill_no][7])||(app.scr_hensu[1026+chr*4]==num&&num3>=skill_data_tbl[skill_no][7])||(app.scr_hensu[1027+chr*4]==num&&num4>=skill_data_tbl[skill_no][7])||(skill_no>=48&&skill_no<72))
{
return 1;
}
return 0;
}
/// <summary>
/// Draws max tabs, each scaled horizontally to width, as a row centred on x. For example, x=480,
/// width=40, ofx=50 and max=3 give left edges 410, 460 and 510.
/// </summary>
private void page_window_draw(gameSystem.GameLib app,int x,int y,int width,int ofx,int max,int sel,int Add,int dist)
{
int num;
// Horizontal scale as a percentage of the width of pattern 195.
int num2=width*100/get_ptn_width(app,195);
for(num=0;num<max;num++)
{
draw_ptn_sub2(app,195,x-width/2-(max-1)*(ofx/2)+num*ofx,y,num2,100,0,100,100,0,0,0,0,0,0);
if(num==sel&&Add==0)
{
draw_ptn_sub2(app,198,x-width/2-(max-1)*(ofx/2)+num*ofx,y,num2,100,0,100,100,0,0,0,0,0,0);
}
}
if(Add!=0)
{
// While sliding, the highlight moves left by ofx*Add/dist, computed in 65535 fixed point. For
// example, ofx=50, dist=100 and Add=50 gives 32767*50/65535 = 24 pixels.
draw_ptn_sub2(app,198,x-width/2-(max-1)*(ofx/2)+sel*ofx-ofx*65535/dist*Add/65535,y,num2,100,0,50,100,0,0,0,0,0,0);
}
}
private void page_window_touch_init(gameSystem.GameLib app)
{
// A value of -1 in both fields means no tab press is being tracked.
page_window_touch_id=-1;
page_window_touch_idx=-1;
}
/// <summary>
/// Returns the 1-based index of a tab whose press is confirmed by a release over the same tab, or
/// 0. The tracking state in page_window_touch_id and page_window_touch_idx carries over between
/// frames.
/// </summary>
private int page_window_touch_ctrl(gameSystem.GameLib app,int x,int y,int width,int ofx,int max,int sel)
{
int num=0;
int num2=0;
int num3=0;
// Moves the layout into screen coordinates so it can be compared with the touch positions.
x+=screen_ofx;
y+=screen_ofy;
num=0;
while(num<3)
{
// Only slots with a position this frame but none last frame are checked.
if(touch_pos_x[num]!=-1&&last_touch_pos_x[num]==-1)
{
if(page_window_touch_id==-1||page_window_touch_id==num)
{
num2=0;
while(num2<max)
{
int num4=x-width/2-(max-1)*(ofx/2)+num2*ofx;
// Bounds are exclusive. The box is width wide and 28 tall.
if((first_touch_pos_x[num]>num4&&first_touch_pos_x[num]<num4+width&&first_touch_pos_y[num]>y&&first_touch_pos_y[num]<y+28)||(page_window_touch_id!=-1&&touch_pos_x[num]>num4&&touch_pos_x[num]<num4+width&&touch_pos_y[num]>y&&touch_pos_y[num]<y+28))
{
break;
}
num2++;
}
if(num2<max)
{
break;
}
}
}
num++;
}
// num below 3 means a touch landed on a tab. The first hit starts tracking, and a later hit on a
// different tab drops the tracked index.
if(num<3)
{
if(page_window_touch_id==-1)
{
page_window_touch_id=num;
page_window_touch_idx=num2;
}
else
if(page_window_touch_idx!=-1&&page_window_touch_idx!=num2)
{
page_window_touch_idx=-1;
}
}
else
{
// No such touch this frame. If a tab is tracked, the tracked slot's last position must still lie
// inside that same tab.
if(page_window_touch_idx!=-1)
{
num=0;
while(num<3)
{
if(last_touch_pos_x[num]!=-1&&page_window_touch_id==num)
{
num2=0;
while(num2<max)
{
int num4=x-width/2-(max-1)*(ofx/2)+num2*ofx;
if(last_touch_pos_x[num]>num4&&last_touch_pos_x[num]<num4+width&&last_touch_pos_y[num]>y&&last_touch_pos_y[num]<y+28)
{
break;
}
num2++;
}
if(num2<max&&page_window_touch_idx==num2)
{
break;
}
}
num++;
}
if(num<3)
{
// Adds 1 so that 0 still means nothing was chosen.
num3=page_window_touch_idx+1;
}
}
// Tracking is cleared on every frame without a qualifying touch, whether or not a tab fired.
page_window_touch_id=-1;
page_window_touch_idx=-1;
}
return num3;
}
/// <summary>
/// Sets up the two-lab screen, loads image slot 48 and registers ctrl, draw and ret.
/// menu_madou_labo_ret later deletes slot 48 again.
/// </summary>
private void menu_madou_labo_init(gameSystem.GameLib app)
{
app.show_quest=(sbyte)app.selSys;
app.sftKeyChg=3;
app.sftKeyChg2=0;
app.selCurPos=0;
app.sub_cock_draw_cancel_flg=1;
sel_ctrl_sub_init(app,2,app.selCurPos,6,3,1);
menu_bk_efe_stop(app);
app.menu_bk_efe_wait=2;
draw_2d_req_init(app);
image_ptn_set_name_png(app,"set",48,sys03_ptn,595,19,120);
btl_map_png_set(app,1);
app.btbg_kousei_tbl_idx=2;
add_menu(new gameSystem.Delegate(menu_madou_labo_ctrl),new gameSystem.Delegate(menu_madou_labo_draw),new gameSystem.Delegate(menu_madou_labo_ret));
}
private void menu_madou_labo_ctrl(gameSystem.GameLib app)
{
int num=0;
app.menu_bk_efe_wait=2;
// When no key in mask 1225 is held and a key in mask 49152 was released, the cursor takes that
// key's index and the release counts as a confirm.
if((app.joyCnt&1225L)==0L&&(app.joyOldOffTrg&49152L)!=0L)
{
app.selCurPos=(short)get_sc_key_idx(app.joyOldOffTrg&49152L);
num=1;
}
if((app.joyTrg&_KEY_DIR_SELECT)!=0L||num!=0)
{
// Cost is read at the current stored level. For example, stored 9 (shown as LV10) costs 1000,
// compared with the gold read from scr_hensu at 469.
if(app.scr_hensu[3481+app.selCurPos]<99&&sint_get(app,app.scr_hensu,469)>=labo_next_gold[(int)app.scr_hensu[3481+app.selCurPos]])
{
snd_req_sub(app,24,1);
if(app.scr_hensu[3481+app.selCurPos]<99)
{
hen_gold_add(app,labo_next_gold[(int)app.scr_hensu[3481+app.selCurPos]]*-1);
app.scr_hensu[3481+app.selCurPos]++;
// Shown levels 30 and 60 bring a bonus dialog in place of the effect. For example, going from
// stored 28 to 29 shows LV30.
if(app.scr_hensu[3481+app.selCurPos]+1==30||app.scr_hensu[3481+app.selCurPos]+1==60)
{
dialog(app,"研究所が強化され＋２５％のボーナスを得ました！");
}
else
{
// The effect's x follows the panel column, which is 360 pixels wide per lab.
draw_2d_req(app,83,screen_ofx+217+app.selCurPos*360,screen_ofy+418,0);
req_efe_idx++;
}
}
}
}
else
{
// The two direction bits move the cursor and wrap it between 0 and 1.
if((app.joyCnt&128)!=0L)
{
snd_req_sub(app,23,1);
app.selCurPos--;
if(app.selCurPos<0)
{
app.selCurPos=1;
}
}
else
if((app.joyCnt&64)!=0L)
{
snd_req_sub(app,23,1);
app.selCurPos++;
if(app.selCurPos>=2)
{
app.selCurPos=0;
}
}
}
}
/// <summary>
/// Draws the header, a gold and time bar, and one panel per lab at x = 150 + lab*360. Each panel
/// shows its level, power percentage, next cost and invest button.
/// </summary>
private void menu_madou_labo_draw(gameSystem.GameLib app)
{
int num;
int num2;
int num3;
int num4;
int num5;
int num6;
string[] array=new string[]{"物理スキル研究所","魔法スキル研究所"};
string[] array2=new string[]{"威力：","魔力："};
// Stretches vertically to cover the extra screen height. menu_madou_labo_ret sets the scale back
// to 1.
gobj2d_tbl[3].transform.localScale=new UnityEngine.Vector3(1f,1f+screen_ofy*2f/640f,1f);
btl_map_draw(app,0,100,0);
req_flush(1);
g2d_req_init(1f);
window_draw(app,0,0,960,78,1,0,100);
window_draw(app,44,10,872,54,16,0,100);
window_draw(app,0,530,960,110,4,2,100);
menu_time_gold_draw(app,126,539,0);
party_stat_draw(app,-1,-1,0,0,0,1);
for(num=0;num<2;num++)
{
num4=150+num*360;
num5=130;
window_draw(app,num4,num5,300,380,8192,0,100);
window_draw(app,num4+40,num5-18,220,40,2048,0,100);
// The emblem changes at shown levels 30 and 60, the same points that bring the bonus dialog.
if(app.scr_hensu[3481+num]+1<30)
{
draw_ptn(app,626,num4+30,num5+39);
}
else
if(app.scr_hensu[3481+num]+1<60)
{
draw_ptn(app,627,num4+30,num5+39);
}
else
{
draw_ptn(app,628,num4+30,num5+39);
}
window_draw(app,num4+20,num5+250,260,100,32,0,100);
window_draw(app,num4+20+10,num5+250+14,76,28,SYS_KEY_BUTTON_OFF,0,100);
window_draw(app,num4+20+90,num5+250+14,158,28,SYS_KEY_BUTTON_OFF,0,100);
window_draw(app,num4+20+56,num5+250+44,148,28,SYS_KEY_BUTTON_OFF,0,100);
__setColor(app,4797220);
drawStringCenter(array[num],num4+40+110,num5-18+10);
__setColor(app,16777215);
drawString_sub(app,"ゴールドを消費して研究所に投資をすることで研究所のＬＶがアップし、",480,15,9);
drawString_sub(app,"スキルを使用した際、敵に与えるダメージをアップさせることができます。",480,41,9);
if(app.scr_hensu[3481+num]>=99)
{
drawString_sub(app,"LVMAX",num4+20+10+12,num5+250+14+4,8);
}
else
{
drawString_sub(app,"LV",num4+20+10+12,num5+250+14+4,8);
draw_kazu_str_sub(app,app.scr_hensu[3481+num]+1,1,num4+20+10+52,num5+250+14+5,0,8,10);
}
drawString_sub(app,array2[num],num4+20+90+25,num5+250+14+4,8);
if(app.scr_hensu[3481+num]==0)
{
draw_kazu_str_sub(app,100,1,num4+20+90+105,num5+250+14+4,0,8,10);
}
else
{
draw_kazu_str_sub(app,100+labo_kyouka_dat_get(app,num),1,num4+20+90+105,num5+250+14+4,0,8,10);
}
drawString_sub(app,"%",num4+20+90+118,num5+250+14+4,8);
if(app.scr_hensu[3481+num]>=99)
{
drawString_sub(app,"-------",num4+20+56+74,num5+250+44+5,9);
}
else
{
// draw_kazu_str_sub returns an x position, and the gold icon is placed 25 pixels left of it.
num2=draw_kazu_str_sub(app,labo_next_gold[(int)app.scr_hensu[3481+num]],1,num4+20+56+74+12,num5+250+44+5,0,9,10);
draw_ptn_sub(app,292,num2-25,num5+250+44+3,80,80,0);
}
// Button brightness starts at 100, is scaled for the selected lab when sys_save[31] is set, and is
// halved when the gold falls short.
num3=100;
if(app.sys_save[31]!=0&&app.selCurPos==num)
{
num3=num3*icade_col_par_get()/100;
}
if(app.scr_hensu[3481+num]<99&&sint_get(app,app.scr_hensu,469)<labo_next_gold[(int)app.scr_hensu[3481+num]])
{
num3/=2;
}
num6=0;
// num6 is set only at full brightness with no dialog open.
if(num3==100&&app.dialogFlg==0)
{
num6=14+num;
}
if(app.scr_hensu[3481+num]>=99)
{
menu_button_draw(app,num4+20+44,num5+250+74,0,0,(app.selCurPos!=num||app.dialogFlg!=0)?0:1,num3,0,0,"--------",0,16777215);
}
else
{
menu_button_draw(app,num4+20+44,num5+250+74,0,0,(app.selCurPos!=num||app.dialogFlg!=0)?0:1,num3,num6,0,"投資する",0,16777215);
}
}
draw_2d_req_draw_sub(app,4,1);
}
private void menu_madou_labo_ret(gameSystem.GameLib app)
{
// Destroys any "efe_2d" objects numbered 0 to 99 left over from the effects.
int num;
for(num=0;num<100;num++)
{
UnityEngine.GameObject gameObject=UnityEngine.GameObject.Find("efe_2d"+num);
if(gameObject!=null)
{
UnityEngine.Object.Destroy(gameObject);
}
}
app.menu_bk_efe_wait=0;
app.sftKeyChg=3;
app.sftKeyChg2=0;
app.sub_cock_draw_cancel_flg=0;
app.selCurPos=0;
draw_2d_req_init(app);
// Restores the cursor to the menu's selMnu entry.
sel_ctrl_sub_init(app,2,app.selMnu,10,5,1);
kill_menu();
image_delete(app,48);
image_delete(app,32);
// Unloads the lab images and requests a resource unload and a collection before going back.
GSYS.res_unload_req_flg=1;
System.GC.Collect();
System.GC.WaitForPendingFinalizers();
System.GC.Collect();
gobj2d_tbl[3].transform.localScale=new UnityEngine.Vector3(1f,1f,1f);
}
/// <summary>
/// Resets the selection and cursor state, then loads art for the farm slots before registering the
/// farm ctrl, draw and ret.
/// </summary>
private void menu_farm_init(gameSystem.GameLib app)
{
// selSys is saved into show_quest before it is cleared below.
app.show_quest=(sbyte)app.selSys;
app.sftKeyChg=3;
app.sftKeyChg2=0;
app.selCurPos=0;
app.itemIdx=0;
app.itemIdxSta=0;
app.genCnt=0;
app.selAsk=0;
app.selOdr=0;
app.selOpt=0;
app.selPos=0;
app.selSys=0;
app.akichi_tap_flg=false;
// A tap-key entry sets selSys to 1 and consumes the flag.
if(app.tap_key_select)
{
app.tap_key_select=false;
app.selSys=1;
}
app.farm_efe_set=0;
menu_flick_init(app);
page_window_touch_init(app);
draw_2d_req_init(app);
app.sub_cock_draw_cancel_flg=1;
app.selCurPos=0;
ueki_time_reset_chk(app);
for(int i=0;i<6;i++)
{
// A slot loads its image only when its entry at 3696+i is above 0 and its state at 3690+i is 2.
// The stored value minus 1 is the id, and i+1 is the target slot.
if(app.scr_hensu[3696+i]>0&&app.scr_hensu[3690+i]==2)
{
otomon_img_get(app,app.scr_hensu[3696+i]-1,0,1f,1f,1f,i+1);
}
}
image_ptn_set_name_png(app,"set",48,sys03_ptn,595,19,120);
btl_map_png_set(app,1);
app.btbg_kousei_tbl_idx=2;
add_menu(new gameSystem.Delegate(menu_farm_ctrl),new gameSystem.Delegate(menu_farm_draw),new gameSystem.Delegate(menu_farm_ret));
}
}
