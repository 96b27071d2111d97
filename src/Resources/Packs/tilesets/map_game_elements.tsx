<tileset name="map_game_elements" tilewidth="110" tileheight="100">
<tile id="0"><properties><property name="type" value="bunny"/><property name="name" value="calvin"/></properties></tile>
<tile id="1"><properties><property name="type" value="bunny"/><property name="name" value="otto"/></properties></tile>
<tile id="2"><properties><property name="type" value="bunny"/><property name="name" value="peanut"/></properties></tile>
<tile id="3"><properties><property name="type" value="bunny"/><property name="name" value="daisy"/></properties></tile>
<tile id="4"><properties><property name="type" value="food"/><property name="name" value="carrot"/></properties></tile>
<tile id="5"><properties><property name="type" value="food"/><property name="name" value="lettuce"/></properties></tile>
<tile id="6"><properties><property name="type" value="food"/><property name="name" value="squash"/></properties></tile>
<tile id="7"><properties><property name="type" value="food"/><property name="name" value="flower"/></properties></tile>
<tile id="8"><properties><property name="type" value="mushroom"/><property name="name" value="mushroom"/></properties></tile>
<tile id="9"><properties><property name="type" value="hole"/><property name="name" value="exit"/></properties></tile>
<tile id="10"><properties><property name="type" value="obstacle"/><property name="name" value="rock"/></properties></tile>
<tile id="22"><properties><property name="type" value="fence"/><property name="name" value="fence_bottom_1"/></properties></tile>
<tile id="23"><properties><property name="type" value="fence"/><property name="name" value="fence_bottom_2"/></properties></tile>
<tile id="24"><properties><property name="type" value="fence"/><property name="name" value="fence_left_1"/></properties></tile>
<tile id="25"><properties><property name="type" value="fence"/><property name="name" value="fence_left_2"/></properties></tile>
<tile id="26"><properties><property name="type" value="fence"/><property name="name" value="fence_post"/></properties></tile>
<tile id="27"><properties><property name="type" value="fence"/><property name="name" value="fence_corner_1"/></properties></tile>
<tile id="28"><properties><property name="type" value="fence"/><property name="name" value="fence_corner_2"/></properties></tile>
<tile id="29"><properties><property name="type" value="fence"/><property name="name" value="fence_corner_3"/></properties></tile>
<tile id="33"><properties><property name="type" value="tunnel"/><property name="name" value="tunnel_1"/></properties></tile>
<tile id="34"><properties><property name="type" value="tunnel"/><property name="name" value="tunnel_2"/></properties></tile>
<tile id="35"><properties><property name="type" value="tunnel"/><property name="name" value="tunnel_3"/></properties></tile>
<tile id="36"><properties><property name="type" value="tunnel"/><property name="name" value="tunnel_4"/></properties></tile>
<tile id="37"><properties><property name="type" value="tunnel"/><property name="name" value="tunnel_5"/></properties></tile>
</tileset>
