// TV look: rolling scanlines and a flicker, both moved by the float parameter Time.
#define Time ps_uniforms_vec4[0].x
uniform vec4 ps_uniforms_vec4[1];
uniform sampler2D ps_s0;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;

void main()
{
	vec4 c = texture2D(ps_s0, vTexCoord0.xy) * vFrontColor;
	float scan = 0.8 + 0.2 * sin((gl_FragCoord.y + Time * 20.0) * 1.5708);
	float flicker = 0.96 + 0.04 * sin(Time * 60.0);
	gl_FragColor = vec4(c.rgb * scan * flicker, c.a);
}
