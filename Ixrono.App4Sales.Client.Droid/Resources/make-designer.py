#!/usr/bin/env python3
"""Writes Resource.designer.cs from this Resources folder with Debian's aapt (apt-get install aapt).
aapt wants lower-case file names and the framework's attributes, so it runs on lower-case copies and on a
small framework package of the android: attributes the layouts use; the names keep the files' own casing."""
import os, re, shutil, subprocess, tempfile

HERE = os.path.dirname(os.path.abspath(__file__))
ATTRS = ['id', 'layout_width', 'layout_height', 'text', 'hint', 'inputType', 'orientation', 'title', 'actionLayout', 'actionViewClass',
         'name', 'label', 'icon', 'theme', 'fromXDelta', 'toXDelta', 'duration', 'src']
KINDS = {'anim': 'Animation', 'attr': 'Attribute', 'bool': 'Boolean', 'color': 'Color', 'drawable': 'Drawable', 'id': 'Id', 'layout': 'Layout',
         'menu': 'Menu', 'mipmap': 'Mipmap', 'string': 'String', 'style': 'Style'}

with tempfile.TemporaryDirectory() as tmp:
    fw = os.path.join(tmp, 'fw', 'res', 'values')
    os.makedirs(fw)
    with open(os.path.join(fw, 'attrs.xml'), 'w') as f:
        f.write('<resources>' + ''.join(f'<attr name="{a}" format="string"/>' for a in ATTRS) + '</resources>')
    with open(os.path.join(fw, 'public.xml'), 'w') as f:
        f.write('<resources>' + ''.join(f'<public type="attr" name="{a}" id="0x0101{i:04x}"/>' for i, a in enumerate(ATTRS)) + '</resources>')
    with open(os.path.join(tmp, 'fw', 'AndroidManifest.xml'), 'w') as f:
        f.write('<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="android"/>')
    subprocess.run(['aapt', 'package', '-f', '-x', '-M', os.path.join(tmp, 'fw', 'AndroidManifest.xml'), '-S', os.path.join(tmp, 'fw', 'res'),
                    '-F', os.path.join(tmp, 'android.jar')], check=True)
    names = {}
    for folder in os.listdir(HERE):
        if not os.path.isdir(os.path.join(HERE, folder)):
            continue
        os.makedirs(os.path.join(tmp, 'res', folder))
        for file in os.listdir(os.path.join(HERE, folder)):
            base, ext = os.path.splitext(file)
            names[(folder, base.lower())] = base
            with open(os.path.join(HERE, folder, file), 'rb') as src:
                data = src.read()
            with open(os.path.join(tmp, 'res', folder, base.lower() + ext), 'wb') as dst:
                dst.write(re.sub(rb'@(layout|drawable|mipmap|menu|anim)/(\w+)', lambda m: b'@' + m.group(1) + b'/' + m.group(2).lower(), data))
    with open(os.path.join(tmp, 'AndroidManifest.xml'), 'w') as f:
        f.write('<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="app"/>')
    os.makedirs(os.path.join(tmp, 'gen'))
    subprocess.run(['aapt', 'package', '-f', '-m', '-J', os.path.join(tmp, 'gen'), '-M', os.path.join(tmp, 'AndroidManifest.xml'),
                    '-S', os.path.join(tmp, 'res'), '-I', os.path.join(tmp, 'android.jar')], check=True)
    with open(os.path.join(tmp, 'gen', 'app', 'R.java')) as f:
        java = f.read()

out = ['namespace Ixrono.App4Sales.Client.Droid', '{', '    public partial class Resource', '    {']
for kind, body in re.findall(r'public static final class (\w+) \{(.*?)\n    \}', java, re.S):
    if kind not in KINDS:
        continue
    out += [f'        public partial class {KINDS[kind]}', '        {']
    for name, value in re.findall(r'public static final int (\w+)=(0x[0-9a-f]+);', body):
        out.append(f'            public const int {names.get((kind, name), name)} = {int(value, 16)};')
    out += ['        }', '']
out[-1:] = ['    }', '}']
with open(os.path.join(HERE, 'Resource.designer.cs'), 'w') as f:
    f.write('\n'.join(out) + '\n')
